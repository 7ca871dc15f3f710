/*
 * Reports whether any process from a fixed list of names is running on this machine. The names are
 * checked in order, and the search stops at the first match.
 */
using EnvironmentSelectionUtility.Data.Logging;

using System.Diagnostics;
using System.Reflection;

namespace EnvironmentSelectionUtility.Logic.Utility
{
	public static class General
	{
		#region Logging

		private static SelvaVio.Logging.ILogger Log { get { return Logger.Instance.Log; } }

		#endregion

		#region IsDaldeRioRunning

		public static bool IsDaldeRioRunning()
		{
			Log.TraceStart(typeof(General).FullName, MethodBase.GetCurrentMethod().Name);

			bool retVal = false;

			retVal = IsProcessRunning("SLDWORKS");
			if (!retVal) { retVal = IsProcessRunning("INVENTOR"); }
			if (!retVal) { retVal = IsProcessRunning("EDGE"); }
			if (!retVal) { retVal = IsProcessRunning("DBWALONE64"); }
			if (!retVal) { retVal = IsProcessRunning("DBWALONE"); }

			Log.TraceEnd(typeof(General).FullName, MethodBase.GetCurrentMethod().Name, retVal.ToString());
			return retVal;
		}

		public static bool IsProcessRunning(string processName)
		{
			// GetProcessesByName matches the process name without its .exe extension and looks
			// only on the local machine.
			return Process.GetProcessesByName(processName).Length > 0;
		}

		#endregion
	}
}
