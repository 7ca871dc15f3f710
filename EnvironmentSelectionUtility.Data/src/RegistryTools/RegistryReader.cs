using Microsoft.Win32;
using System;
using System.Reflection;

namespace EnvironmentSelectionUtility.Data.RegistryTools
{
    /// <summary>
    /// Methods to read registry values, in the same views as RegistryWriter writes them.
    /// </summary>
    public class RegistryReader
    {
        #region Private Properties

        private const string odbcDriversKey = @"SOFTWARE\ODBC\ODBCINST.INI\";

        private SelvaVio.Logging.ILogger Log
        {
            get { return EnvironmentSelectionUtility.Data.Logging.Logger.Instance.Log; }
        }

        #endregion

        #region Functions

        /// <summary>
        /// Reads a value from the 64-bit view, as SetLocalMachineRegistryValue writes it.
        /// </summary>
        /// <returns>The value as text, or "" when the key or the value is absent.</returns>
        public string GetLocalMachineRegistryValue( string regKey, string valueName )
        {
            using ( RegistryKey key = RegistryKey.OpenBaseKey( RegistryHive.LocalMachine, RegistryView.Registry64 ) )
            {
                return GetValue( key, regKey, valueName );
            }
        }

        /// <summary>
        /// Reads a value from the 32-bit view, as SetLocalMachineWow64RegistryValue writes it.
        /// </summary>
        /// <returns>The value as text, or "" when the key or the value is absent.</returns>
        public string GetLocalMachineWow64RegistryValue( string regKey, string valueName )
        {
            using ( RegistryKey key = RegistryKey.OpenBaseKey( RegistryHive.LocalMachine, RegistryView.Registry32 ) )
            {
                return GetValue( key, regKey, valueName );
            }
        }

        /// <summary>
        /// Gets the file path of an installed ODBC driver.
        /// </summary>
        /// <param name="driverName">The driver's name, as listed under ODBCINST.INI.</param>
        /// <returns>The driver's Driver value, or "" when the driver is not installed.</returns>
        public string GetDriverFilePath( string driverName )
        {
            return GetLocalMachineRegistryValue( odbcDriversKey + driverName, "Driver" );
        }

        private string GetValue( RegistryKey baseKey, string regKey, string valueName )
        {
            Log.TraceStart( GetType().ToString(), MethodBase.GetCurrentMethod().Name, new object[] { regKey, valueName } );

            string ret = "";

            try
            {
                using ( RegistryKey subKey = baseKey.OpenSubKey( regKey ) )
                {
                    if ( subKey != null )
                    {
                        ret = subKey.GetValue( valueName, "" ).ToString();
                    }
                }
            }
            catch ( Exception e )
            {
                Log.WriteError( e, "Error reading registry value: " + regKey + "\\" + valueName, GetType().ToString(), MethodBase.GetCurrentMethod().Name );
            }

            Log.TraceEnd( GetType().ToString(), MethodBase.GetCurrentMethod().Name, new object[] { regKey, valueName, ret } );

            return ret;
        }

        #endregion
    }
}
