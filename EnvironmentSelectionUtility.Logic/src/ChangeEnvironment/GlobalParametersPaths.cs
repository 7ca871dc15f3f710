/*
 * Sets the GlobalParametersPath value under a fixed list of HKLM keys to a new path and can write
 * the old path back. UpdateGlobalParametersPath changes the native registry view first and the
 * Wow64 view second. It touches only keys where the value is already non-empty and records each
 * key it wrote in setKeys or set64Keys. RestoreGlobalParametersPath writes the constructor's old
 * path into exactly those keys, and Update calls it on a failed write. The old path should
 * therefore be the value actually present before the change.
 */
using EnvironmentSelectionUtility.Data;
using EnvironmentSelectionUtility.Data.Logging;
using Microsoft.Win32;

using System.Collections.Generic;
using System.Reflection;

namespace EnvironmentSelectionUtility.Logic.ChangeEnvironment
{
	public class GlobalParametersPaths
	{
		#region Logging

		private SelvaVio.Logging.ILogger Log { get { return Logger.Instance.Log; } }

		#endregion
		#region Private Properties

		private string newGlobalParametersPath = "";
		private string oldGlobalParametersPath = "";
		/// <summary>
		/// Keys written successfully in the native view. Both lists grow with each successful write
		/// and are never cleared, so Restore covers every key this instance changed.
		/// </summary>
		private List<string> setKeys = new List<string>();
		private List<string> set64Keys = new List<string>();

		#endregion

		#region Constructor

		public GlobalParametersPaths(string newGpp, string oldGpp)
		{
			newGlobalParametersPath = newGpp;
			oldGlobalParametersPath = oldGpp;
		}

		#endregion

		#region Update and Restore Methods

		public bool UpdateGlobalParametersPath()
		{
			Log.TraceStart(this.GetType().Name, MethodBase.GetCurrentMethod().Name);

			bool retVal = true;

			// Paths that are equal apart from case mean there is nothing to change, so true is
			// returned without recording any key.
			if (newGlobalParametersPath.ToUpper() == oldGlobalParametersPath.ToUpper())
			{
				Log.TraceEnd(this.GetType().Name, MethodBase.GetCurrentMethod().Name, "True");
				return true;
			}

			List<string> regKeyPaths = new List<string>() {
				@"SOFTWARE\\DaldeRio\\DBWorks\\98", 
				@"SOFTWARE\\DaldeRio\\DBInventor\\98", 
				@"SOFTWARE\\DaldeRio\\DBSolidEdge\\98",
				@"SOFTWARE\\DaldeRio\\DBWorks Standalone\\98",
				
			};

			// update any key that has a GlobalParametersPath setting

			foreach (string regKeyPath in regKeyPaths)
			{
				// An empty read means the value is absent or blank, so that key is skipped rather
				// than given a new value.
				if (RegistryUtility.Instance.Reader.GetLocalMachineRegistryValue(regKeyPath, "GlobalParametersPath") != "")
				{
					string errMsg;
					if (!RegistryUtility.Instance.Writer.SetLocalMachineRegistryValue(regKeyPath, "GlobalParametersPath", newGlobalParametersPath, RegistryValueKind.String, out errMsg))
					{
						retVal = false;
						Log.WriteError("Error setting GlobalParametersPath in registry key " + regKeyPath + ": " + errMsg, this.GetType().Name, MethodBase.GetCurrentMethod().Name);
						this.RestoreGlobalParametersPath();
						// Stops at the first failed write after reverting the keys already
						// written. Because retVal is false, the Wow64 pass below is skipped.
						break;
					}
					else
					{
						setKeys.Add(regKeyPath);
					}
				}
			}

			if (retVal)
			{
				// also write the 64 bit setting, if they are set

				foreach (string regKeyPath in regKeyPaths)
				{
					if (RegistryUtility.Instance.Reader.GetLocalMachineWow64RegistryValue(regKeyPath, "GlobalParametersPath") != "")
					{
						string errMsg;
						if (!RegistryUtility.Instance.Writer.SetLocalMachineWow64RegistryValue(regKeyPath, "GlobalParametersPath", newGlobalParametersPath, RegistryValueKind.String, out errMsg))
						{
							retVal = false;
							Log.WriteError("Error setting Wow64 GlobalParametersPath in registry key " + regKeyPath + ": " + errMsg, this.GetType().Name, MethodBase.GetCurrentMethod().Name);
							this.RestoreGlobalParametersPath();
							break;
						}
						else
						{
							set64Keys.Add(regKeyPath);
						}
					}
				}
			}

			Log.TraceEnd(this.GetType().Name, MethodBase.GetCurrentMethod().Name, retVal.ToString());
			return retVal;
		}

		/// <summary>
		/// Errors are only logged. Every recorded key is attempted regardless, and the caller gets
		/// no result.
		/// </summary>
		public void RestoreGlobalParametersPath()
		{
			Log.TraceStart(this.GetType().Name, MethodBase.GetCurrentMethod().Name);
			
			// revert values for all the keys that were altered
			foreach (string regKeyPath in setKeys)
			{
				string errMsg;
				if (!RegistryUtility.Instance.Writer.SetLocalMachineRegistryValue(regKeyPath, "GlobalParametersPath", oldGlobalParametersPath, RegistryValueKind.String, out errMsg))
				{
					Log.WriteError("Error reverting GlobalParametersPath in registry key " + regKeyPath + ": " + errMsg, this.GetType().Name, MethodBase.GetCurrentMethod().Name);
				}
			}

			// and do the same for the 64 bit settings
			foreach (string regKeyPath in set64Keys)
			{
				string errMsg;
				if (!RegistryUtility.Instance.Writer.SetLocalMachineWow64RegistryValue(regKeyPath, "GlobalParametersPath", oldGlobalParametersPath, RegistryValueKind.String, out errMsg))
				{
					Log.WriteError("Error reverting GlobalParametersPath in registry key " + regKeyPath + ": " + errMsg, this.GetType().Name, MethodBase.GetCurrentMethod().Name);
				}
			}

			Log.TraceEnd(this.GetType().Name, MethodBase.GetCurrentMethod().Name);
		}

		#endregion
	}
}
