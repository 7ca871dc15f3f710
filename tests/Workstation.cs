using EnvironmentSelectionUtility.Data;
using EnvironmentSelectionUtility.Data.Environments;
using System;
using System.IO;
using Xunit;

namespace EnvironmentSelectionUtility.Tests
{
    /// <summary>
    /// The scratch workstation that the program's singletons see: the current environment is
    /// parameters path A with MainDsn and drives M: and N:, read once before any test changes it.
    /// The working folder holds the environments file.
    /// </summary>
    public class Workstation
    {
        public static readonly string Environments =
            "BEGIN_ENVIRONMENT Current\n" +
            "CREATED_BY tester\n" +
            "GLOBAL_PARAMETERS_PATH " + Scratch.ParamsA + "\n" +
            "ODBC_DRIVER SQL Server\nODBC_SERVER old-srv\nODBC_DATABASE old-db\nODBC_AUTHENTICATION Windows\n" +
            "MAPPED_DRIVE M: \\\\srv\\main\n" +
            "END_ENVIRONMENT\n" +
            "BEGIN_ENVIRONMENT Other\nGLOBAL_PARAMETERS_PATH " + Scratch.ParamsB + "\nEND_ENVIRONMENT\n" +
            "BEGIN_ENVIRONMENT Delete Me\nGLOBAL_PARAMETERS_PATH " + Scratch.ParamsB + "\nEND_ENVIRONMENT\n" +
            "BEGIN_ENVIRONMENT Drives Only\nMAPPED_DRIVE P: \\\\srv\\projects\nMAPPED_DRIVE Q: \\\\srv\\quality\nEND_ENVIRONMENT\n" +
            "BEGIN_ENVIRONMENT Bad Second Drive\nMAPPED_DRIVE M: \\\\srv\\other\nMAPPED_DRIVE 1: \\\\srv\\bad\nEND_ENVIRONMENT\n" +
            "BEGIN_ENVIRONMENT With Registry\nGLOBAL_PARAMETERS_PATH " + Scratch.ParamsB + "\nMAPPED_DRIVE M: \\\\srv\\other\nEND_ENVIRONMENT\n";

        public Workstation()
        {
            Scratch.ResetRegistry();
            Environment.CurrentDirectory = Scratch.NewWorkingFolder(Environments);
            string errMsg;
            MappedDrives.MapDrive("M:", @"\\srv\main", out errMsg);
            MappedDrives.MapDrive("N:", @"\\srv\notes", out errMsg);
            Assert.NotNull(Global.Instance.CurrentEnvironment);
        }
    }

    [CollectionDefinition("Workstation")]
    public class WorkstationCollection : ICollectionFixture<Workstation>
    {
    }
}
