using System;

namespace EnvironmentSelectionUtility.Data.Logging
{
    /// <summary>
    /// Singleton logger.
    /// </summary>
    public class Logger
    {
        /// <summary>
        /// Lazy instance of this class, to implement singleton design pattern.
        /// </summary>
        private static readonly Lazy<Logger> _lazy = new Lazy<Logger>( () => { return new Logger(); } );

        /// <summary>
        /// Gets the instance of this class to be used to write logs.
        /// </summary>
        public static Logger Instance { get { return _lazy.Value; } }

        /// <summary>
        /// Backing variable for Log property.
        /// </summary>
        private SelvaVio.Logging.ILogger _log;

        /// <summary>
        /// Gets the primary ILogger object used for all log writes.
        /// </summary>
        public SelvaVio.Logging.ILogger Log
        {
            // Created once in the constructor and shared by every caller through Instance.
            get { return _log; }
        }

        /// <summary>
        /// Constructs the logger, and sets up the NLog logger as the default.
        /// </summary>
        public Logger()
        {
            // This name identifies the log in the temporary folder and in NLog.
            string appName = "EnvironmentSelectionUtility";

            //This sets the log file to a temporary location.
            SelvaVio.Logging.ILogFileSet logFileSet = new SelvaVio.Logging.TempFolderLogFileSet( appName, "GARVAREN");

            // Every log write in the program goes through this single NLog-backed logger.
            _log = new SelvaVio.Logging.NLogLogger(appName, logFileSet);
        }
    }
}
