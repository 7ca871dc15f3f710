using EnvironmentSelectionUtility.Data.Logging;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace EnvironmentSelectionUtility.Data
{
    /// <summary>
    /// The data source names in the DBWCONN.PAR file of a global parameters folder.
    /// </summary>
    public class DaldeRioDbwConn
    {
        #region Private Variables

        private const string dbwConnFileName = "DBWCONN.PAR";

        /// <summary>
        /// Keys are stored uppercased; the first line of a key wins.
        /// </summary>
        private Dictionary<string, string> _values = new Dictionary<string, string>();

        private SelvaVio.Logging.ILogger Log
        {
            get { return Logger.Instance.Log; }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Reads DBWCONN.PAR from the folder; a missing folder or file leaves every value empty.
        /// </summary>
        /// <param name="globalParametersPath">The global parameters folder.</param>
        public DaldeRioDbwConn( string globalParametersPath )
        {
            Log.TraceStart( this.GetType().Name, MethodBase.GetCurrentMethod().Name, globalParametersPath );

            if ( !string.IsNullOrWhiteSpace( globalParametersPath ) )
            {
                string fileName = Path.Combine( globalParametersPath, dbwConnFileName );
                try
                {
                    if ( File.Exists( fileName ) )
                    {
                        // Lines are "KEY value"; tabs count as spaces and ";" starts a comment line.
                        foreach ( string fileLine in File.ReadAllLines( fileName ) )
                        {
                            string line = fileLine.Replace( '\t', ' ' ).Trim();
                            int spacePos = line.IndexOf( ' ' );
                            if ( !line.StartsWith( ";" ) && spacePos > 0 )
                            {
                                string key = line.Substring( 0, spacePos ).ToUpper();
                                if ( !_values.ContainsKey( key ) )
                                {
                                    _values.Add( key, line.Substring( spacePos + 1 ).Trim() );
                                }
                            }
                        }
                    }
                }
                catch ( Exception e )
                {
                    Log.WriteError( e, "Unable to read " + fileName, this.GetType().Name, MethodBase.GetCurrentMethod().Name );
                }
            }

            Log.TraceEnd( this.GetType().Name, MethodBase.GetCurrentMethod().Name, globalParametersPath );
        }

        #endregion

        #region Public Functions

        /// <summary>
        /// Gets a value of DBWCONN.PAR, such as DBWORKS_DSN.
        /// </summary>
        /// <param name="key">The key, in any case.</param>
        /// <returns>The value, or "" when the file or the key is missing.</returns>
        public string GetDBWConnValue( string key )
        {
            string value;
            return _values.TryGetValue( key.ToUpper(), out value ) ? value : "";
        }

        #endregion
    }
}
