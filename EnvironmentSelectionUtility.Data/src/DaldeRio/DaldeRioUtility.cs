using EnvironmentSelectionUtility.Data.Enums;
using EnvironmentSelectionUtility.Data.Environments;
using EnvironmentSelectionUtility.Data.Logging;
using System.Reflection;

namespace EnvironmentSelectionUtility.Data
{
    /// <summary>
    /// Reads the workstation's current settings of the client: its global parameters path and the
    /// ODBC data sources that its DBWCONN.PAR names.
    /// </summary>
    public static class DaldeRioUtility
    {
        #region Constants

        /// <summary>
        /// The product keys that hold GlobalParametersPath, in the order they are read.
        /// </summary>
        private static readonly string[] productKeys = {
            @"SOFTWARE\DaldeRio\DBWorks\98",
            @"SOFTWARE\DaldeRio\DBInventor\98",
            @"SOFTWARE\DaldeRio\DBSolidEdge\98",
            @"SOFTWARE\DaldeRio\DBWorks Standalone\98",
        };

        private const string odbcRegKey = @"SOFTWARE\ODBC\ODBC.INI\";
        private const string dataSourcesKey = @"SOFTWARE\ODBC\ODBC.INI\ODBC Data Sources";

        #endregion

        #region Logging

        private static SelvaVio.Logging.ILogger Log { get { return Logger.Instance.Log; } }

        #endregion

        #region Public Functions

        /// <summary>
        /// Gets the first non-empty GlobalParametersPath of the product keys, or "".
        /// </summary>
        public static string GetGlobalParametersPath()
        {
            Log.TraceStart( typeof( DaldeRioUtility ).Name, MethodBase.GetCurrentMethod().Name );

            string ret = "";
            foreach ( string productKey in productKeys )
            {
                ret = RegistryUtility.Instance.Reader.GetLocalMachineRegistryValue( productKey, "GlobalParametersPath" );
                if ( ret != "" )
                {
                    break;
                }
            }

            Log.TraceEnd( typeof( DaldeRioUtility ).Name, MethodBase.GetCurrentMethod().Name, ret );
            return ret;
        }

        /// <summary>
        /// Gets a value of the DBWCONN.PAR file in the current global parameters folder.
        /// </summary>
        public static string GetDBWConnValue( string key )
        {
            return new DaldeRioDbwConn( GetGlobalParametersPath() ).GetDBWConnValue( key );
        }

        /// <summary>
        /// Gets the connection of the data source that DBWCONN.PAR names under the key. A name that
        /// is a path is a DSN file.
        /// </summary>
        /// <returns>The connection, or null when the data source is not set up.</returns>
        public static DatabaseConnection GetDBConnection( string key )
        {
            string dsn = GetDBWConnValue( key );
            if ( dsn.Contains( ":\\" ) || dsn.StartsWith( "\\\\" ) )
            {
                return new DatabaseConnection { DsnFile = true, OdbcName = dsn };
            }
            return GetDBConnectionByOdbcName( dsn );
        }

        /// <summary>
        /// Reads an ODBC data source as Odbc writes it: the driver name from the data source list,
        /// Server and Database, and Windows authentication when Trusted_Connection is Yes.
        /// </summary>
        /// <returns>The connection, or null when the name is empty or not listed.</returns>
        public static DatabaseConnection GetDBConnectionByOdbcName( string dsn )
        {
            Log.TraceStart( typeof( DaldeRioUtility ).Name, MethodBase.GetCurrentMethod().Name, dsn );

            DatabaseConnection ret = null;
            string driver = dsn == "" ? "" : RegistryUtility.Instance.Reader.GetLocalMachineRegistryValue( dataSourcesKey, dsn );
            if ( driver != "" )
            {
                ret = new DatabaseConnection();
                ret.OdbcName = dsn;
                ret.OdbcDriver = driver;
                ret.OdbcServer = RegistryUtility.Instance.Reader.GetLocalMachineRegistryValue( odbcRegKey + dsn, "Server" );
                ret.OdbcDatabase = RegistryUtility.Instance.Reader.GetLocalMachineRegistryValue( odbcRegKey + dsn, "Database" );
                bool trusted = RegistryUtility.Instance.Reader.GetLocalMachineRegistryValue( odbcRegKey + dsn, "Trusted_Connection" ).ToUpper() == "YES";
                ret.OdbcAuthentication = trusted ? OdbcAuthenticationTypes.WindowsAuthentication : OdbcAuthenticationTypes.SqlServerAuthentication;
            }

            Log.TraceEnd( typeof( DaldeRioUtility ).Name, MethodBase.GetCurrentMethod().Name, dsn );
            return ret;
        }

        #endregion
    }
}
