using EnvironmentSelectionUtility.Data.Environments;
using EnvironmentSelectionUtility.Data.Logging;
using EnvironmentSelectionUtility.Logic.ChangeEnvironment;
using System;

using ILogger = SelvaVio.Logging.ILogger;

namespace RegistryModifier
{
    /// <summary>
    /// Registry Modifier program that changes the registry to point to the specified (by command line) environment.
    /// </summary>
    internal class Program
    {
        private static ILogger Log => Logger.Instance.Log;

        /// <summary>
        /// Entry for the program.  Returns 0 on success, non-zero (1, 2, 3 or 4) on failure.
        /// </summary>
        /// <param name="args">A single argument provided on the command line is the name of the target environment.
        /// Use quotes to surround the target environment name if it has spaces in it.</param>
        /// <returns>0 on success, non-zero on failure.</returns>
        private static int Main(string[] args)
        {
            Log.TraceStart("RegistryModifier.Program", nameof(Main), args.Length.ToString());

            IDaldeRioEnvironment environmentTarget = null;

            if (args.Length != 1)
            {
                Log.TraceEnd("RegistryModifier.Program", nameof(Main));

                return 1;
            }

            // Only quote characters are stripped, so a name passed with literal quotes still
            // matches; surrounding spaces are kept.
            string environmentName = args[0].Trim('"');

            environmentTarget = Global.Instance.GetEnvironmentByName(environmentName);

            if (environmentTarget == null)
            {
                Log.TraceEnd("RegistryModifier.Program", nameof(Main), environmentName);

                return 2;
            }

            // Runs before any Set flag below is read; keep that order.
            environmentTarget.DetermineWhatToSet();

            // Built before any change so it holds the current path for restoring on a later
            // failure.
            GlobalParametersPaths globalParameters = new GlobalParametersPaths(environmentTarget.GlobalParametersPath, Global.Instance.CurrentEnvironment.GlobalParametersPath);

            if (environmentTarget.SetGlobalParametersPath)
            {
                // Nothing has been changed yet, so no rollback is needed here.
                if (!globalParameters.UpdateGlobalParametersPath())
                {
                    Log.TraceEnd("RegistryModifier.Program", nameof(Main), environmentName);

                    return 3;
                }
            }

            OdbcUpdater odbcUpdater = new OdbcUpdater(environmentTarget);

            // With no connection flag set, this step is skipped and the run returns 0.
            if (environmentTarget.SetMainConnection || environmentTarget.SetDbwcustConnection ||
                environmentTarget.SetDbwmatConnection)
            {
                if (!odbcUpdater.UpdateAllDatabaseConnections())
                {
                    // Restore only if this run changed the path, so a failed connection update
                    // leaves the workstation on its previous environment.
                    if (environmentTarget.SetGlobalParametersPath)
                    {
                        globalParameters.RestoreGlobalParametersPath();
                    }

                    Log.TraceEnd("RegistryModifier.Program", nameof(Main), environmentName);

                    return 4;
                }
            }

            Log.TraceEnd("RegistryModifier.Program", nameof(Main), environmentName);

            return 0;
        }
    }
}
