/*
 * Points the ODBC data sources for an environment's main, customer and material connections at
 * that environment's databases, and rolls back if any update fails. UpdateAllDatabaseConnections
 * reads three DSN names from the global parameters file through DaldeRioDbwConn. It writes each
 * name onto the matching valid connection and collects the connections keyed by DSN name. It then
 * updates each one through Utility.Odbc. If an update fails, the connections already changed are
 * restored from the originals those calls returned.
 */
using EnvironmentSelectionUtility.Data;
using EnvironmentSelectionUtility.Data.Environments;
using EnvironmentSelectionUtility.Data.Logging;
using EnvironmentSelectionUtility.Logic.Utility;
using SelvaVio.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace EnvironmentSelectionUtility.Logic.ChangeEnvironment
{
    public class OdbcUpdater
    {
        #region Constructor(s)

        // Constructors
        public OdbcUpdater(IDaldeRioEnvironment envToLoad)
        {
            // The argument is not checked here, so a null environment only fails when
            // UpdateAllDatabaseConnections dereferences it.
            EnvironmentToLoad = envToLoad;
        }

        #endregion Constructor(s)

        #region Properties

        /// <summary>
        /// Logger
        /// </summary>
        private ILogger Log => Logger.Instance.Log;

        /// <summary>
        /// EnvironmentToLoad is read on each call, so setting it between calls retargets the next
        /// update.
        /// </summary>
        public IDaldeRioEnvironment EnvironmentToLoad { get; set; }

        #endregion Properties

        #region Methods

        #region Public Methods

        public bool UpdateAllDatabaseConnections()
        {
            Log.TraceStart(GetType().Name, MethodBase.GetCurrentMethod().Name);

            bool ok = true;

            Log.WriteDebug($"Global Parameters Path: {EnvironmentToLoad.GlobalParametersPath}");
            DaldeRioDbwConn dbwConn = new DaldeRioDbwConn(EnvironmentToLoad.GlobalParametersPath);
            string mainName = dbwConn.GetDBWConnValue("DBWORKS_DSN");
            string custName = dbwConn.GetDBWConnValue("DBWCUST_DSN");
            string materialName = dbwConn.GetDBWConnValue("DBWMAT_DSN");
            Log.WriteDebug($"DBWorks Name: {mainName}");
            Log.WriteDebug($"DBWCust Name: {custName}");
            Log.WriteDebug($"DBWMat Name: {materialName}");

            Dictionary<string, DatabaseConnection> dbConnections = new Dictionary<string, DatabaseConnection>();

            // Invalid connections are skipped entirely and keep their existing OdbcName.
            if (IsValidDbConnection(EnvironmentToLoad.MainConnection))
            {
                EnvironmentToLoad.MainConnection.OdbcName = mainName;
                // No duplicate check is needed because the dictionary is still empty at this
                // point.
                dbConnections.Add(mainName, EnvironmentToLoad.MainConnection);
            }

            if (IsValidDbConnection(EnvironmentToLoad.DbwcustConnection))
            {
                EnvironmentToLoad.DbwcustConnection.OdbcName = custName;
                // When two DSN names are equal, the first connection registered wins. For example,
                // if DBWORKS_DSN and DBWCUST_DSN both give "X", only the main connection is
                // updated, although the customer connection still receives OdbcName "X".
                if (!dbConnections.ContainsKey(custName))
                {
                    dbConnections.Add(custName, EnvironmentToLoad.DbwcustConnection);
                }
            }

            if (IsValidDbConnection(EnvironmentToLoad.DbwmatConnection))
            {
                EnvironmentToLoad.DbwmatConnection.OdbcName = materialName;
                if (!dbConnections.ContainsKey(materialName))
                {
                    dbConnections.Add(materialName, EnvironmentToLoad.DbwmatConnection);
                }
            }

            Dictionary<string, DatabaseConnection> resetConnections = new Dictionary<string, DatabaseConnection>();

            foreach (var pair in dbConnections)
            {
                // Names containing ":\" (such as "C:\data") or starting with "\\" look like file
                // or UNC paths, so they are neither updated nor recorded for reset.
                if (!(pair.Key.Contains(":\\") || (pair.Key.StartsWith("\\\\"))))
                {
                    if (!Utility.Odbc.UpdateThisDatabaseConnection(pair.Key, pair.Value, out DatabaseConnection originalConnection))
                    {
                        ok = false;
                        // This stops the remaining updates. The failed connection was never added
                        // to resetConnections, so it is not reset.
                        break;
                    }
                    // Only successful updates are recorded, so the rollback touches exactly the
                    // DSNs this call changed.
                    resetConnections.Add(pair.Key, originalConnection);
                }
            }

            if (!ok)
            {
                foreach (var pair in resetConnections)
                {
                    // Reset results are discarded, and the method returns false even when every
                    // reset succeeds.
                    _ = Utility.Odbc.ResetThisDatabaseConnection(pair.Key, pair.Value);
                }
            }

            Log.TraceEnd(GetType().Name, MethodBase.GetCurrentMethod().Name, ok.ToString());
            return ok;
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Returns false for a null connection or one whose database, server or driver is null,
        /// empty or whitespace. Each later check runs only while valid is still true, so a null
        /// connection is never dereferenced.
        /// </summary>
        private bool IsValidDbConnection(DatabaseConnection dbConn)
        {
            bool valid = true;

            if (dbConn is null)
            {
                valid = false;
            }

            if (valid)
            {
                if (string.IsNullOrEmpty(dbConn.OdbcDatabase) || string.IsNullOrWhiteSpace(dbConn.OdbcDatabase))
                {
                    valid = false;
                }
            }

            if (valid)
            {
                if (string.IsNullOrEmpty(dbConn.OdbcServer) || string.IsNullOrWhiteSpace(dbConn.OdbcServer))
                {
                    valid = false;
                }
            }

            if (valid)
            {
                if (string.IsNullOrEmpty(dbConn.OdbcDriver) || string.IsNullOrWhiteSpace(dbConn.OdbcDriver))
                {
                    valid = false;
                }
            }

            return valid;
        }

        #endregion Private Methods

        #endregion Methods
    }
}
