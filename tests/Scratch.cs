/*
 * Builds a throwaway workstation under a new temporary folder: the static constructor points
 * Mono's registry and the drive file at it and writes two parameters folders, each with its own
 * DBWCONN.PAR. ResetRegistry writes the registry of the current environment, and values are read
 * back through the program's own RegistryReader, so tests see them as the program does.
 */
using EnvironmentSelectionUtility.Data;
using Microsoft.Win32;
using System;
using System.IO;

namespace EnvironmentSelectionUtility.Tests
{
    /// <summary>
    /// A scratch workstation apart from the machine's own: Mono's registry and the drive file of
    /// the mpr stand-in are pointed into a new temporary folder before anything reads them.
    /// </summary>
    internal static class Scratch
    {
        public const string ParFileName = @"C:\Program Files (x86)\Common Files\Dalderio\EnvSelectionUtility\MwPdmEnvironments.PAR";
        public const string JsonFileName = @"C:\Program Files (x86)\Common Files\Dalderio\EnvSelectionUtility\MwPdmEnvironments.JSON";
        public const string ProductKey = @"SOFTWARE\DaldeRio\DBWorks\98";
        public const string OdbcKey = @"SOFTWARE\ODBC\ODBC.INI\";
        public const string DataSourcesKey = @"SOFTWARE\ODBC\ODBC.INI\ODBC Data Sources";

        /// <summary>
        /// A new GUID for each test run keeps runs apart from each other's files and registry.
        /// </summary>
        public static readonly string Root = Path.Combine(Path.GetTempPath(), "esu-tests-" + Guid.NewGuid().ToString("N"));
        public static readonly string ParamsA = Path.Combine(Root, "paramsA");
        public static readonly string ParamsB = Path.Combine(Root, "paramsB");

        /// <summary>
        /// A static constructor runs on the first use of a static field or method; constants such
        /// as ParFileName are inlined and do not trigger it.
        /// </summary>
        static Scratch()
        {
            // Environment variables are process-wide, so they also reach processes started later
            // with UseShellExecute false.
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Root, "registry"));
            Environment.SetEnvironmentVariable("MPR_DRIVES_FILE", Path.Combine(Root, "drives.txt"));
            Directory.CreateDirectory(ParamsA);
            Directory.CreateDirectory(ParamsB);
            // The file exercises the parser's rules: a comment line, a tab separator, a lowercase
            // key, a path value taken as a DSN file, and a repeated DBWMAT_DSN whose first value
            // wins.
            File.WriteAllText(Path.Combine(ParamsA, "DBWCONN.PAR"),
                "; data sources of the current environment\n" +
                "DBWORKS_DSN\tMainDsn\n" +
                "dbwcust_dsn C:\\DSN\\cust.dsn\n" +
                "DBWMAT_DSN MatDsn\n" +
                "DBWMAT_DSN Ignored\n");
            // Folder B names MainDsn, which ResetRegistry sets up, and CustDsn, which it removes,
            // so switching to B meets one existing and one missing data source.
            File.WriteAllText(Path.Combine(ParamsB, "DBWCONN.PAR"), "DBWORKS_DSN MainDsn\nDBWCUST_DSN CustDsn\n");
        }

        /// <summary>
        /// Puts the registry back to the current environment: parameters path A, the SQL Server
        /// driver installed, MainDsn (Windows authentication) and MatDsn (SQL) set up, CustDsn absent.
        /// </summary>
        public static void ResetRegistry()
        {
            SetValue(ProductKey, "GlobalParametersPath", ParamsA);
            SetValue(@"SOFTWARE\ODBC\ODBCINST.INI\SQL Server", "Driver", "/opt/odbc/sqlsrv.so");
            SetValue(DataSourcesKey, "MainDsn", "SQL Server");
            SetValue(OdbcKey + "MainDsn", "Server", "old-srv");
            SetValue(OdbcKey + "MainDsn", "Database", "old-db");
            SetValue(OdbcKey + "MainDsn", "Driver", "/opt/odbc/sqlsrv.so");
            SetValue(OdbcKey + "MainDsn", "Trusted_Connection", "Yes");
            SetValue(DataSourcesKey, "MatDsn", "SQL Server");
            SetValue(OdbcKey + "MatDsn", "Server", "mat-srv");
            SetValue(OdbcKey + "MatDsn", "Database", "mat-db");
            // The false arguments make both deletes do nothing when CustDsn is already absent, as
            // on the first reset.
            Registry.LocalMachine.DeleteSubKeyTree(OdbcKey + "CustDsn", false);
            // CreateSubKey opens the data source list, creating it if needed, so DeleteValue has a
            // key to work on.
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(DataSourcesKey))
            {
                key.DeleteValue("CustDsn", false);
            }
        }

        public static void SetValue(string key, string name, string value)
        {
            using (RegistryKey subKey = Registry.LocalMachine.CreateSubKey(key))
            {
                subKey.SetValue(name, value);
            }
        }

        public static string GetValue(string key, string name)
        {
            // The reader returns "" for an absent key or value, and tests compare against that.
            return RegistryUtility.Instance.Reader.GetLocalMachineRegistryValue(key, name);
        }

        /// <summary>
        /// Makes a new working folder holding the given environments file.
        /// </summary>
        public static string NewWorkingFolder(string parText)
        {
            // A fresh GUID folder on each call keeps runs from seeing each other's environments
            // files.
            string folder = Path.Combine(Root, "work-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, ParFileName), parText);
            return folder;
        }
    }
}
