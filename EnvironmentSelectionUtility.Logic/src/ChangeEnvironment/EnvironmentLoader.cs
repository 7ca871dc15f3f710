/*
 * Runs on a background worker to switch the workstation to one environment. It maps the
 * environment's drives, then, if any registry setting is flagged, runs RegistryModifier.exe with
 * the environment name and waits for it to finish. Progress goes through BP in two steps, and the
 * outcome is left in AllOk and ErrorMessage for the caller to read afterwards. A failure after the
 * drive step restores the drives through the same DriveMapper before returning.
 */
using EnvironmentSelectionUtility.Data;
using EnvironmentSelectionUtility.Data.Environments;
using EnvironmentSelectionUtility.Data.Logging;
using SelvaVio.Background;

using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace EnvironmentSelectionUtility.Logic.ChangeEnvironment
{
	public class EnvironmentLoader : IBackgroundWorkerHelper
	{
		#region Logging

		private SelvaVio.Logging.ILogger Log { get { return Logger.Instance.Log; } }

		#endregion

		#region Public Properties

		public BackgroundProcessing BP { get; set; }
		public IDaldeRioEnvironment EnvironmentToLoad { get; set; }
		public bool AllOk = true;
		public string ErrorMessage = "";

		#endregion

		#region Public Methods

		public void BackgroundWorker_MainWork_BackgroundThread()
		{
			// The result is reset first so that a reused instance does not carry an earlier
			// outcome.
			this.AllOk = true;
			this.ErrorMessage = "";

			if (this.EnvironmentToLoad == null)
			{
				this.AllOk = false;
				this.ErrorMessage = "No environment selected to load.";
				return;
			}

			if (this.BP == null)
			{
				this.AllOk = false;
				this.ErrorMessage = "Background Processing Object Not Defined.";
				return;
			}

			this.BP.UpdateMainProgressBar(1);
			this.BP.UpdateMessage("Mapping Drives...");

			// map drives first

			DriveMapper dm = new DriveMapper(this.EnvironmentToLoad.MappedDrives);
			// The mapper above is built even when no drives are mapped, so the restore calls below
			// always have an instance. With nothing mapped its saved list is empty, and restoring
			// does nothing.
			if (this.EnvironmentToLoad.SetMappedDrives && this.EnvironmentToLoad.MappedDrives.Count > 0)
			{
				dm.MapAllDrives();
				if (!dm.AllOk)
				{
					// we should have stopped at whatever drive we failed to map, so
					// restore the mapped drives to their original settings
					this.BP.UpdateMessage("ERROR: Restoring Mapping Drives...");
					dm.RestoreOriginalMappedDrives();
					this.AllOk = false;
					this.ErrorMessage = dm.ErrorMessage;
					return;
				}
			}

			this.BP.UpdateMainProgressBar(2);
			this.BP.UpdateMessage("Updating registry...");

			// update registry settings

			if (this.EnvironmentToLoad.SetGlobalParametersPath || this.EnvironmentToLoad.SetMainConnection ||
				this.EnvironmentToLoad.SetDbwcustConnection || this.EnvironmentToLoad.SetDbwmatConnection)
			{
				string registryModifierPath = @"C:\Program Files (x86)\Common Files\Dalderio\EnvSelectionUtility\RegistryModifier.exe";

				// A missing tool is handled like a failed run: the drives are restored and the
				// load stops.
				if (!File.Exists(registryModifierPath))
				{
					this.BP.UpdateMessage("ERROR: Restoring Mapping Drives...");
					if (this.EnvironmentToLoad.SetMappedDrives) { dm.RestoreOriginalMappedDrives(); }
					this.AllOk = false;
					this.ErrorMessage = "Missing RegistryModifier.exe. Cannot update registry settings.";
					return;
				}

				int exitCode = 0;

				try
				{
					using (Process proc = new Process())
					{
						ProcessStartInfo pinfo = new ProcessStartInfo();
						pinfo.FileName = registryModifierPath;
						// The name is wrapped in quotes so that a name containing spaces reaches
						// the tool as a single argument.
						pinfo.Arguments = "\"" + this.EnvironmentToLoad.Name + "\"";
						// The runas verb asks Windows to start the tool elevated. Any exception
						// from starting or waiting is logged and turned into exit code -1 by the
						// catch below.
						pinfo.Verb = "runas";
						pinfo.WindowStyle = ProcessWindowStyle.Hidden;
						proc.StartInfo = pinfo;
						proc.Start();
						proc.WaitForExit();
						exitCode = proc.ExitCode;
					}
				}
				catch (Exception ex)
				{
					exitCode = -1;
					Log.WriteError(ex, "Exception running registry modifier", this.GetType().Name, MethodBase.GetCurrentMethod().Name);
				}

				if (exitCode != 0)
				{
					this.BP.UpdateMessage("ERROR: Restoring Mapping Drives...");
					if (this.EnvironmentToLoad.SetMappedDrives) { dm.RestoreOriginalMappedDrives(); }
					this.AllOk = false;
					// Codes 1 to 4 come from the tool, and -1 is the value set in the catch. Any
					// other code is reported with its number; for example, 7 gives "Unknown error
					// (code 7) in RegistryModifier.exe.".
					switch (exitCode)
					{
						case -1:
							this.ErrorMessage = "Exception running RegistryModifier.exe.";
							break;
						case 1:
							this.ErrorMessage = "No environment name passed to RegistryModifier.exe.";
							break;
						case 2:
							this.ErrorMessage = "Environment name passed to RegistryModifier.exe not found in configuration.";
							break;
						case 3:
							this.ErrorMessage = "Error updating Global Parameters Path in registry.";
							break;
						case 4:
							this.ErrorMessage = "Error updating Database Connections in registry.";
							break;
						default:
							this.ErrorMessage = "Unknown error (code " + exitCode.ToString() + ") in RegistryModifier.exe.";
							break;
					}
					return;
				}
			}
		}

		#endregion
	}
}
