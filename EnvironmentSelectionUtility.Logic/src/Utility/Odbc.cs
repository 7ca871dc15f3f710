/*
 * Edits ODBC data source entries in the HKLM registry, writing the native and the Wow64 view
 * together. UpdateThisDatabaseConnection is the entry point. For a source already listed, it reads
 * the current settings and passes both sets to UpdateAll, which changes the fields one at a time
 * and rolls back earlier ones if a later one fails. For an unlisted source, it creates the entry
 * instead. The old settings it hands back are what ResetThisDatabaseConnection takes to undo the
 * change, with null meaning the entry should be deleted.
 */
using EnvironmentSelectionUtility.Data;
using EnvironmentSelectionUtility.Data.Logging;
using EnvironmentSelectionUtility.Data.Environments;
using Microsoft.Win32;
using System.Reflection;

namespace EnvironmentSelectionUtility.Logic.Utility
{
	public static class Odbc
	{
		#region Constants

		/// <summary>
		/// The trailing backslash lets a data source name be appended directly; for example,
		/// odbcRegKey + "Sales" is the key of the "Sales" source.
		/// </summary>
		private const string odbcRegKey = @"SOFTWARE\ODBC\ODBC.INI\";
		/// <summary>
		/// Holds one value per data source, named after it, whose data is the driver name.
		/// DbConnectionExists reads this list.
		/// </summary>
		private const string dataSourcesKey = @"SOFTWARE\ODBC\ODBC.INI\ODBC Data Sources";

		#endregion
		#region Logging

		private static SelvaVio.Logging.ILogger Log { get { return Logger.Instance.Log; } }

		#endregion

		#region Configuration Update

		public static bool UpdateThisDatabaseConnection(string dsnName, DatabaseConnection dbConn, out DatabaseConnection oldConnection)
		{
			Log.TraceStart(typeof(Odbc).FullName, MethodBase.GetCurrentMethod().Name, dsnName);

			bool retVal = true;
			// This stays null unless an existing source is updated, which is the case Reset treats
			// as "delete".
			oldConnection = null;

			// A null target changes nothing and reports success.
			if (dbConn != null)
			{
				if (DbConnectionExists(dsnName))
				{
					oldConnection = DaldeRioUtility.GetDBConnectionByOdbcName(dsnName);
					retVal = UpdateAll(dsnName, dbConn, oldConnection);
				}
				else
				{
					retVal = CreateThisDatabaseConnection(dbConn);
				}
			}

			Log.TraceEnd(typeof(Odbc).FullName, MethodBase.GetCurrentMethod().Name, new object[] { dsnName, retVal });
			return retVal;
		}

		public static bool UpdateAll(string dsnName, DatabaseConnection dbConn, DatabaseConnection originalConnection)
		{
			Log.TraceStart(typeof(Odbc).FullName, MethodBase.GetCurrentMethod().Name);

			bool retVal = true;
			bool serverUpdated = false;
			bool databaseUpdated = false;
			bool driverUpdated = false;

			// Fields are compared ignoring case, and only the ones that differ are written.
			// Example: the server and database differ while the driver and authentication match.
			// If the database write fails, the original database is rewritten, then the original
			// server, and false is returned without touching the driver or authentication.
			if (dbConn.OdbcServer.ToUpper() != originalConnection.OdbcServer.ToUpper())
			{
				retVal = UpdateServer(dsnName, dbConn.OdbcServer);
				if (!retVal)
				{
					// failed, revert old setting
					UpdateServer(dsnName, originalConnection.OdbcServer);
				}
				else
				{
					serverUpdated = true;
				}
			}
			if (retVal && dbConn.OdbcDatabase.ToUpper() != originalConnection.OdbcDatabase.ToUpper())
			{
				retVal = UpdateDatabase(dsnName, dbConn.OdbcDatabase);
				if (!retVal)
				{
					// failed, revert old settings
					UpdateDatabase(dsnName, originalConnection.OdbcDatabase);
					if (serverUpdated) { UpdateServer(dsnName, originalConnection.OdbcServer); }
				}
				else
				{
					databaseUpdated = true;
				}
			}
			if (retVal && dbConn.OdbcDriver.ToUpper() != originalConnection.OdbcDriver.ToUpper())
			{
				retVal = UpdateDriver(dsnName, dbConn.OdbcDriver, originalConnection.OdbcDriver);
				if (!retVal)
				{
					// failed, revert old settings
					UpdateDriver(dsnName, originalConnection.OdbcDriver, originalConnection.OdbcDriver);
					if (databaseUpdated) { UpdateDatabase(dsnName, originalConnection.OdbcDatabase); }
					if (serverUpdated) { UpdateServer(dsnName, originalConnection.OdbcServer); }
				}
				else
				{
					driverUpdated = true;
				}
			}
			// Authentication is compared as an enum value, not as text.
			if (retVal && dbConn.OdbcAuthentication != originalConnection.OdbcAuthentication)
			{
				// Only Windows authentication maps to true; every other type clears the
				// Trusted_Connection value.
				retVal = UpdateTrustedConnection(dsnName, dbConn.OdbcAuthentication == Data.Enums.OdbcAuthenticationTypes.WindowsAuthentication);
				if (!retVal)
				{
					// failed, revert old settings
					UpdateTrustedConnection(dsnName, originalConnection.OdbcAuthentication == Data.Enums.OdbcAuthenticationTypes.WindowsAuthentication);
					if (driverUpdated) { UpdateDriver(dsnName, originalConnection.OdbcDriver, originalConnection.OdbcDriver); }
					if (databaseUpdated) { UpdateDatabase(dsnName, originalConnection.OdbcDatabase); }
					if (serverUpdated) { UpdateServer(dsnName, originalConnection.OdbcServer); }
				}
			}

			Log.TraceEnd(typeof(Odbc).FullName, MethodBase.GetCurrentMethod().Name, retVal.ToString());
			return retVal;
		}

		/// <summary>
		/// The Wow64 view is written only if the native write succeeded. A failed Wow64 write
		/// leaves the native value changed, and callers get only the bool, not the error text.
		/// </summary>
		public static bool UpdateOdbcStringValue(string dsnName, string valueName, string valueData)
		{
			Log.TraceStart(typeof(Odbc).FullName, MethodBase.GetCurrentMethod().Name);

			string keyPath = odbcRegKey + dsnName;
			bool retVal = true;
			string errMsg;

			retVal = RegistryUtility.Instance.Writer.SetLocalMachineRegistryValue(keyPath, valueName, valueData, RegistryValueKind.String, out errMsg);
			if (retVal)
			{
				retVal = RegistryUtility.Instance.Writer.SetLocalMachineWow64RegistryValue(keyPath, valueName, valueData, RegistryValueKind.String, out errMsg);
			}

			Log.TraceEnd(typeof(Odbc).FullName, MethodBase.GetCurrentMethod().Name, retVal.ToString());
			return retVal;
		}

		public static bool DeleteOdbcStringValue(string dsnName, string valueName)
		{
			Log.TraceStart(typeof(Odbc).FullName, MethodBase.GetCurrentMethod().Name);

			string keyPath = odbcRegKey + dsnName;
			bool retVal = true;
			string errMsg;

			retVal = RegistryUtility.Instance.Writer.DeleteLocalMachineRegistryValue(keyPath, valueName, out errMsg);
			if (retVal)
			{
				retVal = RegistryUtility.Instance.Writer.DeleteLocalMachineWow64RegistryValue(keyPath, valueName, out errMsg);
			}

			Log.TraceEnd(typeof(Odbc).FullName, MethodBase.GetCurrentMethod().Name, retVal.ToString());
			return retVal;
		}

		public static bool UpdateServer(string dsnName, string serverName)
		{
			Log.TraceStart(typeof(Odbc).FullName, MethodBase.GetCurrentMethod().Name);

			bool retVal = UpdateOdbcStringValue(dsnName, "Server", serverName);

			Log.TraceEnd(typeof(Odbc).FullName, MethodBase.GetCurrentMethod().Name, retVal.ToString());
			return retVal;
		}

		public static bool UpdateDatabase(string dsnName, string databaseName)
		{
			Log.TraceStart(typeof(Odbc).FullName, MethodBase.GetCurrentMethod().Name);

			bool retVal = UpdateOdbcStringValue(dsnName, "Database", databaseName);

			Log.TraceEnd(typeof(Odbc).FullName, MethodBase.GetCurrentMethod().Name, retVal.ToString());
			return retVal;
		}

		/// <summary>
		/// Returns true without writing when the registry already matches: "Yes" in any case for
		/// true, or absent or empty for false.
		/// </summary>
		public static bool UpdateTrustedConnection(string dsnName, bool trustedConnection)
		{
			Log.TraceStart(typeof(Odbc).FullName, MethodBase.GetCurrentMethod().Name);

			bool retVal = true;
			string currentSetting = RegistryUtility.Instance.Reader.GetLocalMachineRegistryValue(odbcRegKey + dsnName, "Trusted_Connection");
			if (trustedConnection)
			{
				// check current setting
				if (currentSetting.ToUpper() != "YES")
				{
					retVal = UpdateOdbcStringValue(dsnName, "Trusted_Connection", "Yes");
				}
			}
			else
			{
				if (currentSetting != "")
				{
					retVal = DeleteOdbcStringValue(dsnName, "Trusted_Connection");
				}
			}

			Log.TraceEnd(typeof(Odbc).FullName, MethodBase.GetCurrentMethod().Name, retVal.ToString());
			return retVal;
		}

		/// <summary>
		/// origDriverName is used only for rollback, and the create and revert paths pass the same
		/// name twice. An unknown driver, whose file path lookup comes back empty, fails before any
		/// write.
		/// </summary>
		public static bool UpdateDriver(string dsnName, string driverName, string origDriverName)
		{
			Log.TraceStart(typeof(Odbc).FullName, MethodBase.GetCurrentMethod().Name);

			bool retVal = true;
			// The source's Driver value holds the driver's file path, while the Data Sources entry
			// holds the driver's name, so both paths are looked up here.
			string driverFilePath = RegistryUtility.Instance.Reader.GetDriverFilePath(driverName);
			string origDriverFilePath = RegistryUtility.Instance.Reader.GetDriverFilePath(origDriverName);

			if (driverFilePath != "")
			{
				retVal = UpdateOdbcStringValue(dsnName, "Driver", driverFilePath);
				if (retVal)
				{
					string errMsg;
					retVal = RegistryUtility.Instance.Writer.SetLocalMachineRegistryValue(dataSourcesKey, dsnName, driverName, RegistryValueKind.String, out errMsg);
					if (retVal)
					{
						retVal = RegistryUtility.Instance.Writer.SetLocalMachineWow64RegistryValue(dataSourcesKey, dsnName, driverName, RegistryValueKind.String, out errMsg);
						if (!retVal)
						{
							// revert driver path in ODBC and driver name in original device path
							if (origDriverFilePath != "") { UpdateOdbcStringValue(dsnName, "Driver", origDriverFilePath); }
							// Only the native Data Sources entry is reverted here, because the
							// Wow64 write is the one that failed.
							RegistryUtility.Instance.Writer.SetLocalMachineRegistryValue(dataSourcesKey, dsnName, origDriverName, RegistryValueKind.String, out errMsg);
						}
					}
					else
					{
						// revert driver path in ODBC
						if (origDriverFilePath != "") { UpdateOdbcStringValue(dsnName, "Driver", origDriverFilePath); }
					}
				}
			}
			else
			{
				retVal = false;
			}

			Log.TraceEnd(typeof(Odbc).FullName, MethodBase.GetCurrentMethod().Name, retVal.ToString());
			return retVal;
		}

		#endregion

		#region Reset

		/// <summary>
		/// Always returns true; the result of the update is ignored. A null dbConn stands for a data
		/// source that did not exist before the update created it, so it is removed again.
		/// </summary>
		public static bool ResetThisDatabaseConnection(string dsnName, DatabaseConnection dbConn)
		{
			Log.TraceStart(typeof(Odbc).FullName, MethodBase.GetCurrentMethod().Name);

			bool retVal = true;

			if (dbConn != null)
			{
				DatabaseConnection oldConn;
				UpdateThisDatabaseConnection(dsnName, dbConn, out oldConn);
			}
			else
			{
				string errMsg;
				// Results are ignored, so each of the four removals is tried even if an earlier
				// one fails.
				RegistryUtility.Instance.Writer.DeleteSubKey(odbcRegKey.TrimEnd('\\'), dsnName, out errMsg);
				RegistryUtility.Instance.Writer.DeleteWow64SubKey(odbcRegKey.TrimEnd('\\'), dsnName, out errMsg);
				RegistryUtility.Instance.Writer.DeleteLocalMachineRegistryValue(dataSourcesKey, dsnName, out errMsg);
				RegistryUtility.Instance.Writer.DeleteLocalMachineWow64RegistryValue(dataSourcesKey, dsnName, out errMsg);
			}

			Log.TraceEnd(typeof(Odbc).FullName, MethodBase.GetCurrentMethod().Name, retVal.ToString());
			return retVal;
		}

		public static bool CreateThisDatabaseConnection(DatabaseConnection dbConn)
		{
			Log.TraceStart(typeof(Odbc).FullName, MethodBase.GetCurrentMethod().Name);

			bool retVal = true;

			// Creation needs a known driver. Without its file path nothing is written and false is
			// returned.
			string driverFilePath = RegistryUtility.Instance.Reader.GetDriverFilePath(dbConn.OdbcDriver);
			if (driverFilePath != "")
			{
				string odbcRegKeyBase = odbcRegKey.Substring(0, odbcRegKey.Length - 1); // removes the trailing \ so we can use it with a base function
				string errMsg;
				// The entry is built in a fixed order: native subkey, Wow64 subkey, native list
				// entry, then Wow64 list entry. Each failure branch below removes the pieces made
				// before it.
				retVal = RegistryUtility.Instance.Writer.CreateSubKey(odbcRegKeyBase, dbConn.OdbcName, out errMsg);
				if (retVal)
				{
					retVal = RegistryUtility.Instance.Writer.CreateWow64SubKey(odbcRegKeyBase, dbConn.OdbcName, out errMsg);
					if (retVal)
					{
						retVal = RegistryUtility.Instance.Writer.SetLocalMachineRegistryValue(dataSourcesKey, dbConn.OdbcName, dbConn.OdbcDriver, RegistryValueKind.String, out errMsg);
						if (retVal)
						{
							retVal = RegistryUtility.Instance.Writer.SetLocalMachineWow64RegistryValue(dataSourcesKey, dbConn.OdbcName, dbConn.OdbcDriver, RegistryValueKind.String, out errMsg);
							if (retVal)
							{
								// update with all the rest of the values; on failure remove the data source we just made
								retVal = UpdateDatabase(dbConn.OdbcName, dbConn.OdbcDatabase) &&
									UpdateServer(dbConn.OdbcName, dbConn.OdbcServer) &&
									UpdateDriver(dbConn.OdbcName, dbConn.OdbcDriver, dbConn.OdbcDriver) &&
									UpdateTrustedConnection(dbConn.OdbcName, dbConn.OdbcAuthentication == Data.Enums.OdbcAuthenticationTypes.WindowsAuthentication);
								// Once all four pieces exist, a failed value write removes the
								// whole data source through the null branch of
								// ResetThisDatabaseConnection.
								if (!retVal) { ResetThisDatabaseConnection(dbConn.OdbcName, null); }
							}
							else
							{
								// try and remove the odbc entry we just made
								string absentErrMsg;
								// The Wow64 list entry is the write that failed, so only the three
								// pieces made before it are removed.
								RegistryUtility.Instance.Writer.DeleteSubKey(odbcRegKeyBase, dbConn.OdbcName, out absentErrMsg);
								string absentErrMsg2;
								RegistryUtility.Instance.Writer.DeleteWow64SubKey(odbcRegKeyBase, dbConn.OdbcName, out absentErrMsg2);
								string absentErrMsg3;
								RegistryUtility.Instance.Writer.DeleteLocalMachineRegistryValue(dataSourcesKey, dbConn.OdbcName, out absentErrMsg3);
							}
						}
						else
						{
							// try and remove the odbc entry we just made
							string absentErrMsg;
							RegistryUtility.Instance.Writer.DeleteSubKey(odbcRegKeyBase, dbConn.OdbcName, out absentErrMsg);
							string absentErrMsg2;
							RegistryUtility.Instance.Writer.DeleteWow64SubKey(odbcRegKeyBase, dbConn.OdbcName, out absentErrMsg2);
						}
					}
					else
					{
						// try and remove the odbc entry we just made
						string absentErrMsg;
						RegistryUtility.Instance.Writer.DeleteSubKey(odbcRegKeyBase, dbConn.OdbcName, out absentErrMsg);
					}
				}
			}
			else
			{
				retVal = false;
			}

			Log.TraceEnd(typeof(Odbc).FullName, MethodBase.GetCurrentMethod().Name, retVal.ToString());
			return retVal;
		}

		#endregion

		#region Validation

		public static bool DbConnectionExists(string dsnName)
		{
			Log.TraceStart(typeof(Odbc).FullName, MethodBase.GetCurrentMethod().Name);

			bool retVal = false;

			// Only the native Data Sources list is read. A source listed only in the Wow64 view,
			// or one whose list entry is empty, counts as absent.
			if (RegistryUtility.Instance.Reader.GetLocalMachineRegistryValue(dataSourcesKey, dsnName) != "")
			{
				retVal = true;
			}

			Log.TraceEnd(typeof(Odbc).FullName, MethodBase.GetCurrentMethod().Name, retVal.ToString());
			return retVal;
		}

		#endregion
	}
}
