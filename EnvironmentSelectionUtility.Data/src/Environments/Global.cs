/*
 * Keeps one shared, lazily created catalogue of named environments backed by a JSON file, and
 * reads the environment currently in effect. Creating the object first runs ConvertParToJSon. Only
 * when the JSON file is missing and the older PAR text file exists, it parses the PAR blocks into
 * environments and writes them as a JSON array. AllEnvironments loads that array on first read
 * through LoadEnvironmentsFromJson, keyed by upper-cased name. RemoveEnvironment,
 * GetEnvironmentByName and RewriteJsonFile then work on that same dictionary, matching names
 * case-insensitively. CurrentEnvironment is built once from DaldeRioUtility lookups and the mapped
 * drives, then cached.
 */
using EnvironmentSelectionUtility.Data.Enums;
using EnvironmentSelectionUtility.Data.Logging;
using SelvaVio.Utility;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace EnvironmentSelectionUtility.Data.Environments
{
    /// <summary>
    /// Shared data between all instances of the program, and any functions that don't reasonably fit anywhere else.
    /// </summary>
    public class Global
    {
        #region Private Variables

        /// <summary>
        /// Keyed by upper-cased environment name. AllEnvironments hands out this same instance, so
        /// changes made through it are exactly what RewriteJsonFile writes back.
        /// </summary>
        private Dictionary<string, IDaldeRioEnvironment> _allEnvironments = new Dictionary<string, IDaldeRioEnvironment>();

        /// <summary>
        /// Lazy&lt;T&gt; in its default mode runs the factory once even when several threads read
        /// Instance together, so the PAR conversion in the constructor happens once per process
        /// through Instance.
        /// </summary>
        private static readonly Lazy<Global> _lazy = new Lazy<Global>(() => { return new Global(); });
        //Path to the current PAR file.
        const string fileName = @"C:\Program Files (x86)\Common Files\Dalderio\EnvSelectionUtility\MwPdmEnvironments.PAR";

        /// <summary>
        /// Target of the conversion and the only source LoadEnvironmentsFromJson reads. Its
        /// existence is what stops ConvertParToJSon from converting again.
        /// </summary>
        const string jsonFileName = @"C:\Program Files (x86)\Common Files\Dalderio\EnvSelectionUtility\MwPdmEnvironments.JSON";

        /// <summary>
        /// Set after the first load even when the file was missing or unreadable, so a failed load
        /// is not retried and AllEnvironments then stays empty.
        /// </summary>
        private bool _environmentsLoaded = false;

        /// <summary>
        /// Null means not read yet. LoadCurrentEnvironment fills it once, and CurrentEnvironment
        /// reuses it afterwards.
        /// </summary>
        private IDaldeRioEnvironment _currentEnironment = null;

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the object used for the singleton pattern.
        /// </summary>
        public static Global Instance { get { return _lazy.Value; } }

        /// <summary>
        /// Convenience property to get the Log.
        /// </summary>
        private SelvaVio.Logging.ILogger Log
        {
            get { return Logger.Instance.Log; }
        }

        /// <summary>
        /// Gets a dictionary of all available Dalderio environments, indexed by the environment name.  If not 
        /// already loaded, it is loaded when this property is called.
        /// </summary>
        public Dictionary<string, IDaldeRioEnvironment> AllEnvironments
        {
            get 
            {
                // Loads on the first read only. Later reads return the same dictionary object,
                // including any removals made since.
                if(!_environmentsLoaded)
                {
                    LoadAllEnvironments();
                    _environmentsLoaded = true;
                }
                return _allEnvironments;
            }
        }

        /// <summary>
        /// Gets the currently selected Dalderio environment by checking the current registry settings. 
        /// If not already loaded, it is loaded when this property is called.
        /// </summary>
        public IDaldeRioEnvironment CurrentEnvironment
        {
            get 
            {
                // There is no reset, so once built, later changes to the underlying settings are
                // not seen through this instance.
                if(_currentEnironment == null)
                {
                    LoadCurrentEnvironment();
                }
                return _currentEnironment; 
            }
        }
        #endregion

        #region Constructor

        /// <summary>
        /// Constructor converts the par file to json if needed.
        /// </summary>
        public Global()
        {
            // Runs before any other member can be used, so when a PAR file was available the JSON
            // file already exists by the time AllEnvironments first loads.
            ConvertParToJSon();
        }

        #endregion

        #region Private Functions

        /// <summary>
        /// Loads the current environment from the registry.
        /// </summary>
        private void LoadCurrentEnvironment()
        {
            Log.TraceStart( this.GetType().Name, MethodBase.GetCurrentMethod().Name );

            DaldeRioEnvironmentSimplified env = new DaldeRioEnvironmentSimplified();
            env.GlobalParametersPath = DaldeRioUtility.GetGlobalParametersPath();
            // The DSN names are read as plain strings only to decide which secondary connections
            // are distinct. The connection objects themselves come from GetDBConnection.
            string dbwDsn = DaldeRioUtility.GetDBWConnValue( "DBWORKS_DSN" );
            env.MainConnection = DaldeRioUtility.GetDBConnection( "DBWORKS_DSN" );

            // If DBWORKS_DSN is "MAIN" and DBWCUST_DSN is "main", the case-insensitive compare
            // finds them equal and DbwcustConnection is left unset.
            string dbwCustDsn = DaldeRioUtility.GetDBWConnValue( "DBWCUST_DSN" );
            //If it is the same as DBWORKS_DSN, it can be ignored as the default
            if ( dbwCustDsn.ToUpper() != dbwDsn.ToUpper() )
            {
                env.DbwcustConnection = DaldeRioUtility.GetDBConnection( "DBWCUST_DSN" );
            }
            // DBWMAT_DSN is kept only when it differs from both others. With main "MAIN", cust
            // "CUST" and mat "cust", the mat connection is left unset; with mat "MAT" it is read.
            // The cust name takes part in this check even when the cust connection itself was not
            // set.
            string dbwMatDsn = DaldeRioUtility.GetDBWConnValue( "DBWMAT_DSN" );
            //If it is the same as DBWORKS_DSN, it can be ignored as the default
            //If it is the same as DBWCUST_DSN, it can be ignored as the default
            if ( dbwMatDsn.ToUpper() != dbwDsn.ToUpper() && dbwMatDsn.ToUpper() != dbwCustDsn.ToUpper() )
            {
                env.DbwmatConnection = DaldeRioUtility.GetDBConnection( "DBWMAT_DSN" );
            }

            // Mapped drives go into a dictionary, the same shape the PAR loader builds from
            // MAPPED_DRIVE lines.
            env.MappedDrives = MappedDrives.GetAllMappedDrives();
            // Same order the PAR and JSON loaders use: fill every field first, then call
            // DetermineWhatToSet.
            env.DetermineWhatToSet();

            // Assigned only at the end, so CurrentEnvironment does not hand out an object this
            // method is still filling.
            _currentEnironment = env;

            Log.TraceEnd( this.GetType().Name, MethodBase.GetCurrentMethod().Name );
        }

        /// <summary>
        /// If a JSON file does not exist, but a par file does exist, this will convert the par to a json file.
        /// </summary>
        public void ConvertParToJSon()
        {
            Log.TraceStart( this.GetType().Name, MethodBase.GetCurrentMethod().Name );


            // Converts at most once. If the JSON file already exists nothing is read, even when
            // the PAR file has changed, and with no PAR file there is nothing to convert.
            if( !File.Exists( jsonFileName ) && File.Exists(fileName))
            {

                Log.WriteDebug( "PAR file found, but JSON file not found.  Converting PAR to JSON.", 
                    this.GetType().Name , MethodBase.GetCurrentMethod().Name );

                // Keyed by upper-cased name, so a later block whose name differs only in case
                // counts as a duplicate.
                Dictionary<string, DaldeRioEnvironmentSimplified> envs = new Dictionary<string, DaldeRioEnvironmentSimplified>();

                //First load all the envs from the par file.
                try
                {
                    // The whole read sits in one try block, so an error partway through keeps the
                    // environments completed before it in envs, and those are still written below.
                    using ( StreamReader file = new StreamReader( fileName ) )
                    {
                        string line;

                        string name = "";
                        // env is null outside a BEGIN_ENVIRONMENT … END_ENVIRONMENT block, and
                        // setting lines seen while it is null are ignored.
                        DaldeRioEnvironmentSimplified env = null;
                        // Tabs become spaces before trimming, so a key and value separated by a
                        // tab split the same way as with a space. Empty lines and lines starting
                        // with a semicolon are skipped.
                        while ( ( line = file.ReadLine() ) != null )
                        {
                            //strip any tabs out
                            line = line.Replace( '\t', ' ' );
                            //Remove the spaces at the beginning and end of the line
                            line = line.Trim();
                            //Ignore any comment lines
                            if ( !line.StartsWith( ";" ) && line.Length > 0 )
                            {
                                // END_ENVIRONMENT closes the current block; with no block open it
                                // does nothing.
                                if ( line.ToUpper() == "END_ENVIRONMENT" )
                                {
                                    if ( env != null )
                                    {
                                        // A connection with no database, server or driver is
                                        // dropped. So a block that only sets DSN_FILE, or sets no
                                        // main connection keys at all, ends with a null
                                        // MainConnection.
                                        if(ShouldBeNull(env.MainConnection))
                                        {
                                            env.MainConnection = null;
                                        }
                                        if ( ShouldBeNull( env.DbwcustConnection ) )
                                        {
                                            env.DbwcustConnection = null;
                                        }
                                        if ( ShouldBeNull( env.DbwmatConnection ) )
                                        {
                                            env.DbwmatConnection = null;
                                        }
                                        
                                        // The first block with a given upper-cased name wins, and
                                        // a later block with the same name is not added.
                                        if ( !envs.ContainsKey( name.ToUpper() ) )
                                        {
                                            envs.Add( name.ToUpper(), env );
                                            env = null;
                                            name = "";
                                        }
                                    }
                                }
                                else if ( line.ToUpper().StartsWith( "BEGIN_ENVIRONMENT " ) )
                                {
                                    // "BEGIN_ENVIRONMENT " is 18 characters with its trailing
                                    // space, so Substring(18) is the name: "begin_environment
                                    // Plant A" gives "Plant A". The prefix test is
                                    // case-insensitive, while env.Name keeps the name's own case.
                                    name = line.Substring( 18 ).Trim();
                                    // Starting a new block replaces any block still open, and that
                                    // open block is dropped without being added.
                                    env = new DaldeRioEnvironmentSimplified();
                                    env.Name = name;
                                }
                                else if ( env != null )
                                {
                                    //Should be setting variables
                                    int spacePos = line.IndexOf( ' ' );
                                    // A line with no space after trimming has IndexOf return -1
                                    // and is skipped. Otherwise the key is everything before the
                                    // first space, upper-cased, and the value is the rest, trimmed
                                    // with its case kept.
                                    if ( spacePos > 0 )
                                    {
                                        string key = line.Substring( 0, spacePos ).Trim().ToUpper();
                                        string value = line.Substring( spacePos + 1 ).Trim();
                                        
                                        //See if we are setting a mapped drive value
                                        if ( key == "MAPPED_DRIVE" )
                                        {                                       
                                            if ( env.MappedDrives == null )
                                            {
                                                env.MappedDrives = new Dictionary<string, string>();
                                            }

                                            // For "MAPPED_DRIVE Q: somepath" the value is "Q:
                                            // somepath". Any further "MAPPED_DRIVE" text is
                                            // removed and the rest upper-cased, giving drive key
                                            // "Q:" and path "SOMEPATH". Drive paths are therefore
                                            // stored upper-case.
                                            string lessMapped = value.Replace( "MAPPED_DRIVE", "" ).Trim().ToUpper();

                                            spacePos = lessMapped.IndexOf( ' ' );
                                            if ( spacePos > 0 )
                                            {
                                                key = lessMapped.Substring( 0, spacePos ).Trim().ToUpper();
                                                value = lessMapped.Substring( spacePos + 1 ).Trim();

                                                // A repeated drive letter within one block keeps its
                                                // first path.
                                                if ( !env.MappedDrives.ContainsKey( key ) )
                                                {
                                                    env.MappedDrives.Add( key, value );
                                                }
                                            }
                                        }
                                        else
                                        {
                                            //We need to update the MainConnection, DbwcustConnection, or DbwmatConnection
                                            switch ( key )
                                            {
                                                // Each case maps one PAR key to one field.
                                                // Unprefixed connection keys fill MainConnection,
                                                // creating it on first use, and keys not listed here
                                                // are ignored.
                                                case "CREATED_BY":
                                                {
                                                    env.CreatedBy = value;
                                                    break;
                                                }
                                                case "GLOBAL_PARAMETERS_PATH":

                                                {
                                                    env.GlobalParametersPath = value;
                                                    break;
                                                }
                                                case "DSN_FILE":
                                                {
                                                    if ( env.MainConnection == null )
                                                    {
                                                        env.MainConnection = new DatabaseConnection();
                                                    }
                                                    env.MainConnection.DsnFile = value.IsTrue();
                                                    break;
                                                }
                                                case "ODBC_DRIVER":
                                                {
                                                    if ( env.MainConnection == null )
                                                    {
                                                        env.MainConnection = new DatabaseConnection();
                                                    }
                                                    env.MainConnection.OdbcDriver = value;
                                                    break;
                                                }
                                                case "ODBC_SERVER":
                                                {
                                                    if ( env.MainConnection == null )
                                                    {
                                                        env.MainConnection = new DatabaseConnection();
                                                    }
                                                    env.MainConnection.OdbcServer = value;
                                                    break;
                                                }
                                                case "ODBC_AUTHENTICATION":
                                                {
                                                    if ( env.MainConnection == null )
                                                    {
                                                        env.MainConnection = new DatabaseConnection();
                                                    }
                                                    // Only the value SQL, in any case, selects SQL
                                                    // Server authentication; any other value selects
                                                    // Windows authentication.
                                                    if ( value.ToUpper() == "SQL" )
                                                    {
                                                        env.MainConnection.OdbcAuthentication = OdbcAuthenticationTypes.SqlServerAuthentication;
                                                    }
                                                    else
                                                    {
                                                        env.MainConnection.OdbcAuthentication = OdbcAuthenticationTypes.WindowsAuthentication;
                                                    }                                                   
                                                    break;
                                                }
                                                case "ODBC_DATABASE":
                                                {
                                                    if ( env.MainConnection == null )
                                                    {
                                                        env.MainConnection = new DatabaseConnection();
                                                    }
                                                    env.MainConnection.OdbcDatabase = value;
                                                    break;
                                                }
                                                // DBWCUST_ keys fill DbwcustConnection the same way
                                                // the unprefixed keys fill MainConnection.
                                                case "DBWCUST_DSN_FILE":
                                                {
                                                    if ( env.DbwcustConnection == null )
                                                    {
                                                        env.DbwcustConnection = new DatabaseConnection();
                                                    }
                                                    env.DbwcustConnection.DsnFile = value.IsTrue();
                                                    break;
                                                }
                                                case "DBWCUST_ODBC_DRIVER":
                                                {
                                                    if ( env.DbwcustConnection == null )
                                                    {
                                                        env.DbwcustConnection = new DatabaseConnection();
                                                    }
                                                    env.DbwcustConnection.OdbcDriver = value;
                                                    break;
                                                }
                                                case "DBWCUST_ODBC_SERVER":
                                                {
                                                    if ( env.DbwcustConnection == null )
                                                    {
                                                        env.DbwcustConnection = new DatabaseConnection();
                                                    }
                                                    env.DbwcustConnection.OdbcServer = value;
                                                    break;
                                                }
                                                case "DBWCUST_ODBC_AUTHENTICATION":
                                                {
                                                    if ( env.DbwcustConnection == null )
                                                    {
                                                        env.DbwcustConnection = new DatabaseConnection();
                                                    }
                                                    // Same SQL-or-Windows rule as the main connection's
                                                    // ODBC_AUTHENTICATION.
                                                    if ( value.ToUpper() == "SQL" )
                                                    {
                                                        env.DbwcustConnection.OdbcAuthentication = OdbcAuthenticationTypes.SqlServerAuthentication;
                                                    }
                                                    else
                                                    {
                                                        env.DbwcustConnection.OdbcAuthentication = OdbcAuthenticationTypes.WindowsAuthentication;
                                                    }
                                                    break;
                                                }
                                                case "DBWCUST_ODBC_DATABASE":
                                                {
                                                    if ( env.DbwcustConnection == null )
                                                    {
                                                        env.DbwcustConnection = new DatabaseConnection();
                                                    }
                                                    env.DbwcustConnection.OdbcDatabase = value;
                                                    break;
                                                }
                                                // DBWMAT_ keys fill DbwmatConnection the same way
                                                // the unprefixed keys fill MainConnection.
                                                case "DBWMAT_DSN_FILE":
                                                {
                                                    if ( env.DbwmatConnection == null )
                                                    {
                                                        env.DbwmatConnection = new DatabaseConnection();
                                                    }
                                                    env.DbwmatConnection.DsnFile = value.IsTrue();
                                                    break;
                                                }
                                                case "DBWMAT_ODBC_DRIVER":
                                                {
                                                    if ( env.DbwmatConnection == null )
                                                    {
                                                        env.DbwmatConnection = new DatabaseConnection();
                                                    }
                                                    env.DbwmatConnection.OdbcDriver = value;
                                                    break;
                                                }
                                                case "DBWMAT_ODBC_SERVER":
                                                {
                                                    if ( env.DbwmatConnection == null )
                                                    {
                                                        env.DbwmatConnection = new DatabaseConnection();
                                                    }
                                                    env.DbwmatConnection.OdbcServer = value;
                                                    break;
                                                }
                                                case "DBWMAT_ODBC_AUTHENTICATION":
                                                {
                                                    if ( env.DbwmatConnection == null )
                                                    {
                                                        env.DbwmatConnection = new DatabaseConnection();
                                                    }
                                                    // Same SQL-or-Windows rule as the main connection's
                                                    // ODBC_AUTHENTICATION.
                                                    if ( value.ToUpper() == "SQL" )
                                                    {
                                                        env.DbwmatConnection.OdbcAuthentication = OdbcAuthenticationTypes.SqlServerAuthentication;
                                                    }
                                                    else
                                                    {
                                                        env.DbwmatConnection.OdbcAuthentication = OdbcAuthenticationTypes.WindowsAuthentication;
                                                    }                                                   
                                                    break;
                                                }
                                                case "DBWMAT_ODBC_DATABASE":
                                                {
                                                    if ( env.DbwmatConnection == null )
                                                    {
                                                        env.DbwmatConnection = new DatabaseConnection();
                                                    }
                                                    env.DbwmatConnection.OdbcDatabase = value;
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        file.Close();
                    }
                }
                catch ( Exception e )
                {
                    // A read failure is only logged; the method goes on to write whatever was
                    // parsed before it.
                    Log.WriteError( e, "Unable to read parameter file: " + fileName, this.GetType().Name , MethodBase.GetCurrentMethod().Name );
                }
                
                // Nothing is written when no block completed. An empty or unreadable PAR file
                // therefore leaves no JSON file, and conversion is tried again the next time a
                // Global is created.
                if ( envs.Count > 0 )
                {
                    //Determine what each loaded env sets.
                    foreach ( DaldeRioEnvironmentSimplified env in envs.Values )
                    {
                        // Runs after every field of each environment has been parsed, the same
                        // order LoadEnvironmentsFromJson uses.
                        env.DetermineWhatToSet();
                    }

                    //write the envs to the new json file
                    try
                    {
                        // Writes a JSON array of the environments, the shape
                        // LoadEnvironmentsFromJson reads back as a list. The dictionary keys are
                        // not written, since they are rebuilt from each Name.
                        string jsonString = JsonSerializer.Serialize( envs.Values, new JsonSerializerOptions { WriteIndented = true } );
                        File.WriteAllText( jsonFileName, jsonString );
                    }
                    catch ( Exception e )
                    {
                        // A write failure is only logged, and with no JSON file the next
                        // construction converts again.
                        Log.WriteError( e, "Unable to write json", this.GetType().Name , MethodBase.GetCurrentMethod().Name );
                    }
                }
            }
            Log.TraceEnd( this.GetType().Name, MethodBase.GetCurrentMethod().Name );

        }

        /// <summary>
        /// True when the connection is null or has none of database, server and driver.
        /// OdbcAuthentication, DsnFile and OdbcName are not looked at, so they alone do not keep a
        /// connection.
        /// </summary>
        private bool ShouldBeNull(DatabaseConnection dbConnection)
        {
            bool ret = false;
            if (dbConnection == null)
            {
                ret = true;
            }
            else if (string.IsNullOrEmpty(dbConnection.OdbcDatabase) &&
                string.IsNullOrEmpty(dbConnection.OdbcServer) &&
                string.IsNullOrEmpty(dbConnection.OdbcDriver))
            {
                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// Loads all environements from the json file.
        /// </summary>
        public Dictionary<string, DaldeRioEnvironmentSimplified> LoadEnvironmentsFromJson()
        {
            Log.TraceStart( this.GetType().Name, MethodBase.GetCurrentMethod().Name );

            // Returned even when the file is missing or unreadable, in which case it stays empty
            // or holds only what was added before the error.
            Dictionary<string, DaldeRioEnvironmentSimplified> envs = new Dictionary<string, DaldeRioEnvironmentSimplified>();

            if(File.Exists(jsonFileName))
            {
                try
                {
                    // The file is read as a list of DaldeRioEnvironmentSimplified objects, the
                    // concrete type ConvertParToJSon writes.
                    List<DaldeRioEnvironmentSimplified> workList = JsonSerializer.Deserialize<List<DaldeRioEnvironmentSimplified>>( File.ReadAllText( jsonFileName ) );

                    foreach ( var item in workList )
                    {
                        // The first entry for an upper-cased name wins, and DetermineWhatToSet
                        // runs only on entries that are kept.
                        if ( !envs.ContainsKey( item.Name.ToUpper() ) )
                        {
                            item.DetermineWhatToSet();
                            envs.Add( item.Name.ToUpper(), item );
                        }
                    }
                }
                catch ( Exception e )
                {
                    // Errors are logged, not thrown, so callers cannot tell a bad file from an
                    // empty one.
                    Log.WriteError( e, "Unable to read json", this.GetType().Name , MethodBase.GetCurrentMethod().Name );
                }
            }

            Log.TraceEnd( this.GetType().Name, MethodBase.GetCurrentMethod().Name );

            return envs;
        }

        /// <summary>
        /// Loads all environements from the json file.
        /// </summary>
        private void LoadAllEnvironments()
        {
            Log.TraceStart( this.GetType().Name, MethodBase.GetCurrentMethod().Name );

            //Load from json file
            foreach(var item in LoadEnvironmentsFromJson())
            {
                // Skips keys already present, so an entry already in the dictionary is kept rather
                // than replaced by the file's version.
                if(!_allEnvironments.ContainsKey(item.Key))
                {
                    _allEnvironments.Add( item.Key, item.Value );
                }
            }

            Log.TraceEnd( this.GetType().Name, MethodBase.GetCurrentMethod().Name );
        }

        #endregion

        #region Public Functions

        /// <summary>
        /// Removes an environment from AllEnvironments.
        /// </summary>
        /// <param name="envName">Name of environment to remove</param>
        public void RemoveEnvironment( string envName)
        {
            Log.TraceStart( this.GetType().Name, MethodBase.GetCurrentMethod().Name );

            // Works on the backing field rather than AllEnvironments, so it does not trigger the
            // first load. It removes nothing until AllEnvironments has been read, and a name it
            // missed would then come back from the file.
            if(_allEnvironments.ContainsKey(envName.ToUpper()))
            {
                _allEnvironments.Remove( envName.ToUpper() );
            }

            Log.TraceEnd( this.GetType().Name, MethodBase.GetCurrentMethod().Name );
        }

        /// <summary>
        /// Writes the current AllEnvironments out to the json file.
        /// </summary>
        public void RewriteJsonFile()
        {
            Log.TraceStart( this.GetType().Name, MethodBase.GetCurrentMethod().Name );

            //write the envs to the new json file
            try
            {
                // Reading AllEnvironments loads the file first if needed. The whole file is then
                // overwritten with the current dictionary, so removals made through
                // RemoveEnvironment are only saved here.
                string jsonString = JsonSerializer.Serialize( AllEnvironments.Values, new JsonSerializerOptions { WriteIndented = true } );
                File.WriteAllText( jsonFileName, jsonString );
            }
            catch ( Exception e )
            {
                // Errors are logged and not returned, so callers get no signal that the write
                // failed.
                Log.WriteError( e, "Unable to write json", this.GetType().Name , MethodBase.GetCurrentMethod().Name );
            }

            Log.TraceEnd( this.GetType().Name, MethodBase.GetCurrentMethod().Name );
        }

        /// <summary>
        /// Gets the environment by the environment name
        /// </summary>
        /// <param name="envName">Environment name to find.</param>
        public IDaldeRioEnvironment GetEnvironmentByName(string envName)
        {
            Log.TraceStart( this.GetType().Name, MethodBase.GetCurrentMethod().Name );

            IDaldeRioEnvironment ret = null;
            // The name is upper-cased to match the stored keys, so the lookup ignores case;
            // envName must not be null. This also triggers the first load of AllEnvironments when
            // needed.
            if(AllEnvironments.ContainsKey(envName.ToUpper()))
            {
                ret = AllEnvironments[envName.ToUpper()];
            }

            Log.TraceEnd( this.GetType().Name, MethodBase.GetCurrentMethod().Name );
            // An unknown name gives null rather than throwing.
            return ret;
        }
        #endregion
    }
}
