/*
 * Points a set of drive letters at network paths and can put back the mappings they had before.
 * MapAllDrives walks DrivesToMap in order and skips letters already at the wanted path. For each
 * other letter it saves the old path in OriginalMappedDrives, then remaps through the private
 * MapDrive, stopping at the first failure and reporting it in AllOk and ErrorMessage.
 * RestoreOriginalMappedDrives replays OriginalMappedDrives through the same MapDrive, so it must
 * run on the instance that did the mapping.
 */
using EnvironmentSelectionUtility.Data;
using EnvironmentSelectionUtility.Data.Logging;

using System.Collections.Generic;
using System.Reflection;

namespace EnvironmentSelectionUtility.Logic.ChangeEnvironment
{
	public class DriveMapper
	{
		#region Logging

		private SelvaVio.Logging.ILogger Log { get { return Logger.Instance.Log; } }

		#endregion
		#region Public Properties

		public Dictionary<string, string> DrivesToMap { get; set; }
		/// <summary>
		/// Filled only by MapAllDrives and keyed by the upper-cased letter. The value is the path
		/// found before the first change, or empty when the letter was unmapped; a later run keeps
		/// the first value recorded for a letter.
		/// </summary>
		public Dictionary<string, string> OriginalMappedDrives { get; set; }
		/// <summary>
		/// Nothing sets this back to true, so once a mapping fails it stays false for the life of
		/// the instance.
		/// </summary>
		public bool AllOk = true;
		public string ErrorMessage = "";

		#endregion

		#region Constructor

		public DriveMapper(Dictionary<string, string> drivesToMap)
		{
			DrivesToMap = drivesToMap;
			OriginalMappedDrives = new Dictionary<string, string>();
		}

		#endregion

		#region Public Methods

		public void MapAllDrives()
		{
			Log.TraceStart(this.GetType().Name, MethodBase.GetCurrentMethod().Name);

			foreach (KeyValuePair<string, string> kvp in DrivesToMap)
			{
				string driveLetter = kvp.Key.ToUpper();
				string networkPath = kvp.Value;
				string currentDriveMaping = MappedDrives.GetMappedPath(driveLetter);
				// The comparison ignores case, so a path that differs only in letter case counts
				// as already mapped and is left alone.
				if (currentDriveMaping.ToUpper() != networkPath.ToUpper())
				{
					// save off the original path (empty if it was not mapped) before the letter is
					// unmapped, so it can be restored even when mapping the new path fails
					if (!this.OriginalMappedDrives.ContainsKey(driveLetter))
					{
						this.OriginalMappedDrives.Add(driveLetter, currentDriveMaping);
					}
					string errMsg;
					if (!MapDrive(driveLetter, networkPath, out errMsg))
					{
						this.AllOk = false;
						this.ErrorMessage = "Error mapping drive " + driveLetter + " to " + networkPath + ": " + errMsg;
						Log.WriteError(this.ErrorMessage, this.GetType().Name, MethodBase.GetCurrentMethod().Name);
						Log.TraceEnd(this.GetType().Name, MethodBase.GetCurrentMethod().Name);
						// Letters after the failing one are not touched, and earlier letters keep
						// their new mapping until RestoreOriginalMappedDrives is called.
						return;
					}
				}
			}

			Log.TraceEnd(this.GetType().Name, MethodBase.GetCurrentMethod().Name);
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// The letter and the path are validated before the current mapping is touched, so an
		/// invalid entry fails with nothing changed. If the unmap succeeds but the new map fails,
		/// the letter is left unmapped and false is returned.
		/// </summary>
		private bool MapDrive(string driveLetter, string networkPath, out string errMsg)
		{
			Log.TraceStart(this.GetType().Name, MethodBase.GetCurrentMethod().Name, new object[] { driveLetter, networkPath });

			errMsg = "";

			// validate drive letter

			string localErrorMsg;
			if (!MappedDrives.IsValidDriveLetter(driveLetter, out localErrorMsg))
			{
				errMsg = localErrorMsg;
				Log.TraceEnd(this.GetType().Name, MethodBase.GetCurrentMethod().Name, new object[] { driveLetter, networkPath, false });
				return false;
			}

			// validate network path

			if (!MappedDrives.IsValidNetworkPath(networkPath, out localErrorMsg))
			{
				errMsg = localErrorMsg;
				Log.TraceEnd(this.GetType().Name, MethodBase.GetCurrentMethod().Name, new object[] { driveLetter, networkPath, false });
				return false;
			}

			// if drive is already mapped, unmap it first

			string mappingErrorMsg;
			if (MappedDrives.GetMappedPath(driveLetter) != "")
			{
				if (!MappedDrives.UnMapDrive(driveLetter, out mappingErrorMsg))
				{
					errMsg = "Unable to unmap existing drive " + driveLetter + ": " + mappingErrorMsg;
					Log.TraceEnd(this.GetType().Name, MethodBase.GetCurrentMethod().Name, new object[] { driveLetter, networkPath, false });
					return false;
				}

			}

			// map the drive

			if (!MappedDrives.MapDrive(driveLetter, networkPath, out mappingErrorMsg))
			{
				errMsg = mappingErrorMsg;
				Log.TraceEnd(this.GetType().Name, MethodBase.GetCurrentMethod().Name, new object[] { driveLetter, networkPath, false });
				return false;
			}

			Log.TraceEnd(this.GetType().Name, MethodBase.GetCurrentMethod().Name, new object[] { driveLetter, networkPath, true });
			return true;
		}

		public void RestoreOriginalMappedDrives()
		{
			Log.TraceStart(this.GetType().Name, MethodBase.GetCurrentMethod().Name);

			foreach (KeyValuePair<string, string> kvp in OriginalMappedDrives)
			{
				string driveLetter = kvp.Key;
				string networkPath = kvp.Value;
				// Only letters whose current path differs, ignoring case, from the saved one are
				// remapped. Failures are logged and the loop goes on, and the caller is told
				// nothing.
				if ((MappedDrives.GetMappedPath(driveLetter).ToUpper() != networkPath.ToUpper()))
				{
					string errMsg;
					if (!MapDrive(driveLetter, networkPath, out errMsg))
					{
						Log.WriteError("Error restoring original mapped drive " + driveLetter + " to " + networkPath + ": " + errMsg, this.GetType().Name, MethodBase.GetCurrentMethod().Name);
					}
				}
			}

			Log.TraceEnd(this.GetType().Name, MethodBase.GetCurrentMethod().Name);
		}

		#endregion
	}
}
