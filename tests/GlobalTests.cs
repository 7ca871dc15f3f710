/*
 * Checks, on the scratch workstation, that the environments list is converted to JSON and that the
 * current environment is read from the registry, from DBWCONN.PAR and from the mapped drives. The
 * class shares the "Workstation" collection, and its expected values are the ones Scratch writes.
 */
using EnvironmentSelectionUtility.Data.Enums;
using EnvironmentSelectionUtility.Data.Environments;
using System.IO;
using Xunit;

namespace EnvironmentSelectionUtility.Tests
{
    /// <summary>
    /// The environments file and the current environment that the list is built from.
    /// </summary>
    [Collection("Workstation")]
    public class GlobalTests
    {
        [Fact]
        public void ParFileIsTurnedIntoJsonOnce()
        {
            Assert.True(File.Exists(Scratch.JsonFileName));
            string json = File.ReadAllText(Scratch.JsonFileName);
            Assert.Contains("\"Bad Second Drive\"", json);

            // After the list file changes, a further conversion is expected to leave the existing
            // JSON exactly as it was.
            File.WriteAllText(Scratch.ParFileName, "BEGIN_ENVIRONMENT Late\nGLOBAL_PARAMETERS_PATH x\nEND_ENVIRONMENT\n");
            Global.Instance.ConvertParToJSon();
            Assert.Equal(json, File.ReadAllText(Scratch.JsonFileName));

            // The environment named "current" is expected with every Set flag true except the
            // DBWCUST one.
            IDaldeRioEnvironment current = Global.Instance.GetEnvironmentByName("current");
            Assert.Equal("tester", current.CreatedBy);
            Assert.Equal(@"\\SRV\MAIN", current.MappedDrives["M:"]);
            Assert.True(current.SetGlobalParametersPath && current.SetMainConnection && current.SetMappedDrives);
            Assert.False(current.SetDbwcustConnection);
        }

        [Fact]
        public void CurrentEnvironmentReadsRegistryDbwConnAndDrives()
        {
            IDaldeRioEnvironment current = Global.Instance.CurrentEnvironment;

            // ParamsA is the GlobalParametersPath that ResetRegistry writes under the product key.
            Assert.Equal(Scratch.ParamsA, current.GlobalParametersPath);
            Assert.Equal("MainDsn", current.MainConnection.OdbcName);
            Assert.Equal("SQL Server", current.MainConnection.OdbcDriver);
            Assert.Equal("old-srv", current.MainConnection.OdbcServer);
            Assert.Equal("old-db", current.MainConnection.OdbcDatabase);
            // MainDsn's Trusted_Connection of "Yes" from ResetRegistry gives Windows
            // authentication.
            Assert.Equal(OdbcAuthenticationTypes.WindowsAuthentication, current.MainConnection.OdbcAuthentication);
            // A data source name that is a path is a DSN file.
            Assert.True(current.DbwcustConnection.DsnFile);
            Assert.Equal(@"C:\DSN\cust.dsn", current.DbwcustConnection.OdbcName);
            // The first DBWMAT_DSN line wins; Trusted_Connection absent means SQL authentication.
            Assert.Equal("mat-srv", current.DbwmatConnection.OdbcServer);
            Assert.Equal(OdbcAuthenticationTypes.SqlServerAuthentication, current.DbwmatConnection.OdbcAuthentication);
            Assert.Equal(@"\\srv\main", current.MappedDrives["M:"]);
            Assert.Equal(@"\\srv\notes", current.MappedDrives["N:"]);
            // Only M: and N: are expected, so no other letter may be mapped in the drive file.
            Assert.Equal(2, current.MappedDrives.Count);
        }
    }
}
