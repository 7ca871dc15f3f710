/*
 * Runs RegistryModifier.exe under mono as a separate process, each time after resetting the
 * scratch registry and in a new working folder holding the Environments text, then checks its exit
 * code and the registry values it leaves. "Target" switches to ParamsB, whose DBWCONN.PAR names
 * MainDsn and CustDsn; "No Driver" names a driver that ResetRegistry never installs.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace EnvironmentSelectionUtility.Tests
{
    /// <summary>
    /// RegistryModifier.exe run as the window runs it, in a working folder that holds the
    /// environments file, against the scratch registry.
    /// </summary>
    public class RegistryModifierTests
    {
        private static readonly string Environments =
            "; environments\n" +
            "BEGIN_ENVIRONMENT Target\n" +
            "GLOBAL_PARAMETERS_PATH " + Scratch.ParamsB + "\n" +
            "ODBC_DRIVER SQL Server\nODBC_SERVER new-srv\nODBC_DATABASE new-db\nODBC_AUTHENTICATION SQL\n" +
            "DBWCUST_ODBC_DRIVER SQL Server\nDBWCUST_ODBC_SERVER cust-srv\nDBWCUST_ODBC_DATABASE cust-db\n" +
            "END_ENVIRONMENT\n" +
            "BEGIN_ENVIRONMENT No Driver\n" +
            "GLOBAL_PARAMETERS_PATH " + Scratch.ParamsB + "\n" +
            "ODBC_DRIVER Missing Driver\nODBC_SERVER new-srv\nODBC_DATABASE new-db\n" +
            "END_ENVIRONMENT\n";

        private static int Run(params string[] args)
        {
            // Each run starts from ResetRegistry's state, so no test sees the changes an earlier
            // run made.
            Scratch.ResetRegistry();
            ProcessStartInfo info = new ProcessStartInfo("mono");
            info.Arguments = "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "RegistryModifier.exe") + "\"";
            foreach (string arg in args)
            {
                // Quoting each argument keeps a name with a space, such as "No Driver", as one
                // argument.
                info.Arguments += " \"" + arg + "\"";
            }
            info.WorkingDirectory = Scratch.NewWorkingFolder(Environments);
            // With UseShellExecute false the child inherits this process's environment variables,
            // including the scratch registry path from Scratch's static constructor.
            info.UseShellExecute = false;
            using (Process process = Process.Start(info))
            {
                process.WaitForExit();
                return process.ExitCode;
            }
        }

        [Fact]
        public void SwitchesPathUpdatesExistingDataSourceAndCreatesMissingOne()
        {
            // The lowercase "target" is expected to match the "Target" environment.
            Assert.Equal(0, Run("target"));

            Assert.Equal(Scratch.ParamsB, Scratch.GetValue(Scratch.ProductKey, "GlobalParametersPath"));
            Assert.Equal("new-srv", Scratch.GetValue(Scratch.OdbcKey + "MainDsn", "Server"));
            Assert.Equal("new-db", Scratch.GetValue(Scratch.OdbcKey + "MainDsn", "Database"));
            // ODBC_AUTHENTICATION SQL is expected to leave MainDsn's Trusted_Connection empty,
            // while CustDsn, which names no authentication, gets "Yes".
            Assert.Equal("", Scratch.GetValue(Scratch.OdbcKey + "MainDsn", "Trusted_Connection"));
            Assert.Equal("SQL Server", Scratch.GetValue(Scratch.DataSourcesKey, "CustDsn"));
            Assert.Equal("cust-srv", Scratch.GetValue(Scratch.OdbcKey + "CustDsn", "Server"));
            Assert.Equal("cust-db", Scratch.GetValue(Scratch.OdbcKey + "CustDsn", "Database"));
            // The created data source takes the driver file path that ResetRegistry registers
            // under ODBCINST.INI.
            Assert.Equal("/opt/odbc/sqlsrv.so", Scratch.GetValue(Scratch.OdbcKey + "CustDsn", "Driver"));
            Assert.Equal("Yes", Scratch.GetValue(Scratch.OdbcKey + "CustDsn", "Trusted_Connection"));
        }

        [Fact]
        public void MissingOrUnknownNameChangesNothing()
        {
            // No argument is expected to give exit code 1 and an unknown name 2, leaving the
            // parameters path at ParamsA.
            Assert.Equal(1, Run());
            Assert.Equal(2, Run("Nowhere"));
            Assert.Equal(Scratch.ParamsA, Scratch.GetValue(Scratch.ProductKey, "GlobalParametersPath"));
        }

        [Fact]
        public void FailedDataSourceUpdateRestoresPathAndServer()
        {
            // Exit code 4 with the path and MainDsn at their old values means writes made before
            // the failing data source update must be undone.
            Assert.Equal(4, Run("No Driver"));

            Assert.Equal(Scratch.ParamsA, Scratch.GetValue(Scratch.ProductKey, "GlobalParametersPath"));
            Assert.Equal("old-srv", Scratch.GetValue(Scratch.OdbcKey + "MainDsn", "Server"));
            Assert.Equal("old-db", Scratch.GetValue(Scratch.OdbcKey + "MainDsn", "Database"));
        }
    }
}
