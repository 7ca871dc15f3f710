using Microsoft.Win32;
using System;
using System.Reflection;

namespace EnvironmentSelectionUtility.Data.RegistryTools
{
    /// <summary>
    /// Methods to write or delete registry values.
    /// </summary>
    public class RegistryWriter
    {
        #region Private Properties

        private SelvaVio.Logging.ILogger Log
        {
            get { return EnvironmentSelectionUtility.Data.Logging.Logger.Instance.Log; }
        }

        #endregion

        #region Functions

        /// <summary>
        /// Writes a 64-bit version of the value to the registry.  This can only be used on a 64-bit OS.
        /// </summary>
        /// <param name="regKey">The key where the value will be written</param>
        /// <param name="valueName">The name of the value.</param>
        /// <param name="valueData">The data value.</param>
        /// <param name="valueKind">The data type of the value.</param>
        /// <param name="errMsg">Out parameter that receives the error message from any exception that has occurred. 
        /// If no error occurred, this will be an empty string.</param>
        /// <returns>boolean value to indicate success</returns>
        public bool SetLocalMachineRegistryValue( string regKey, string valueName, object valueData, RegistryValueKind valueKind, out string errMsg )
        {
            // Uses the 64-bit registry view explicitly, so the value is written to the native key
            // even when this process runs as 32-bit.
            Log.TraceStart( GetType().ToString(), MethodBase.GetCurrentMethod().Name, new object[] { regKey, valueName, valueData, valueKind } );

            bool ret = true;
            errMsg = "";

            try
            {
                // Disposing the base key and the sub-key closes both handles whether SetValue
                // succeeds or throws.
                using ( RegistryKey key = RegistryKey.OpenBaseKey( 
                    RegistryHive.LocalMachine, RegistryView.Registry64 ) )
                {
                    // Opened writable. A missing key is reported through errMsg and the return
                    // value; it is never created here.
                    using ( RegistryKey subKey = key.OpenSubKey( regKey, true ) )
                    {
                        if ( subKey != null )
                        {
                            // SetValue creates the value if it is absent and overwrites it if it
                            // exists, so repeating the call is harmless.
                            subKey.SetValue( valueName, valueData, valueKind );
                        }
                        else
                        {
                            errMsg = "Registry key " + regKey + " not found.";
                            ret = false;
                        }
                    }
                }
            }
            catch ( Exception e )
            {
                ret = false;

                // The caller only sees e.Message. The full exception goes to the log.
                Log.WriteError( e, "Error setting registry value: " + regKey + "\\" + valueName + ": " +
                    valueData?.ToString(), GetType().ToString(), MethodBase.GetCurrentMethod().Name );

                errMsg = e.Message;
            }

            Log.TraceEnd( GetType().ToString(), MethodBase.GetCurrentMethod().Name, new object[] { regKey, valueName,
                valueData, valueKind, ret } );

            return ret;
        }


        /// <summary>
        /// Writes a 32-bit version of a registry value.  This will only be used when called on a 64-bit OS.  On
        /// a 32-bit OS this will result in a failure.
        /// </summary>
        /// <param name="regKey">The key where the value will be written</param>
        /// <param name="valueName">The name of the value.</param>
        /// <param name="valueData">The data value.</param>
        /// <param name="valueKind">The data type of the value.</param>
        /// <param name="errMsg">Out parameter that receives the error message from any exception that has occurred. 
        /// If no error occurred, this will be an empty string.</param>
        /// <returns>boolean value to indicate success</returns>
        public bool SetLocalMachineWow64RegistryValue( string regKey, string valueName, object valueData, RegistryValueKind valueKind, out string errMsg )
        {
            // Writes to the key under the 32-bit registry view.
            Log.TraceStart( GetType().ToString(), MethodBase.GetCurrentMethod().Name, new object[] { regKey, valueName, valueData, valueKind } );

            bool ret = true;
            errMsg = "";

            try
            {
                // Uses the 32-bit registry view explicitly, so a 64-bit process writes the
                // redirected key too, not the native one.
                using ( RegistryKey baseKey = RegistryKey.OpenBaseKey( RegistryHive.LocalMachine, RegistryView.Registry32 ) )
                using ( RegistryKey key = baseKey.OpenSubKey( regKey, true ) )
                {
                    if ( key != null )
                    {
                        key.SetValue( valueName, valueData, valueKind );
                    }
                    else
                    {
                        errMsg = "Registry key " + regKey + " not found.";
                        ret = false;
                    }

                }
            }
            catch ( Exception e )
            {
                ret = false;

                Log.WriteError( e, "Error setting registry value: " + regKey + "\\" + valueName + ": " +
                    valueData?.ToString(), GetType().ToString(), MethodBase.GetCurrentMethod().Name );

                errMsg = e.Message;
            }

            Log.TraceEnd( GetType().ToString(), MethodBase.GetCurrentMethod().Name, new object[] { regKey, valueName,
                valueData, valueKind, ret } );

            return ret;
        }


        /// <summary>
        /// Create a new sub-key in the registry.
        /// </summary>
        /// <param name="regKey">Registry key to create new sub key in</param>
        /// <param name="newKey">Name of the new sub key</param>
        /// <param name="errMsg">Out parameter that receives the error message from any exception that has occurred. 
        /// If no error occurred, this will be an empty string.</param>
        /// <returns>Returns true if key was created</returns>
        public bool CreateSubKey( string regKey, string newKey, out string errMsg )
        {
            // Both inputs are checked before any registry access, so nothing is written if either
            // is blank.
            Log.TraceStart( GetType().ToString(), MethodBase.GetCurrentMethod().Name, new object[] { regKey, newKey } );

            bool ret = true;
            errMsg = "";

            // IsNullOrWhiteSpace already covers null and empty, so whitespace-only paths are
            // rejected too.
            if (string.IsNullOrEmpty( regKey ) || string.IsNullOrWhiteSpace(regKey))
            {
                errMsg = "Registry key path cannot be null or empty: " + newKey;
                Log.WriteError( errMsg, GetType().ToString(), MethodBase.GetCurrentMethod().Name );
                ret = false;
            }

            // Both checks always run. If both inputs are blank, errMsg holds the message from this
            // second check.
            if(string.IsNullOrEmpty(newKey) || string.IsNullOrWhiteSpace(newKey))
            {
                errMsg = "Registry value path cannot be null or empty: " + regKey;
                Log.WriteError( errMsg, GetType().ToString(), MethodBase.GetCurrentMethod().Name );
                ret = false;
            }

            if(ret)
            {
                try
                {
                    // Works against the 64-bit view, so the key lands in the native hive even from
                    // a 32-bit process.
                    using ( RegistryKey key = RegistryKey.OpenBaseKey( RegistryHive.LocalMachine, RegistryView.Registry64 ) )
                    {
                        bool found = false;

                        // If the key already exists, the method returns true without changing
                        // anything, so calling it twice is safe.
                        using ( RegistryKey testKey = key.OpenSubKey( regKey + "\\" + newKey ) )
                        {
                            if ( testKey != null )
                            {
                                found = true;
                            }
                        }

                        if ( !found )
                        {
                            // CreateSubKey also creates any missing intermediate keys in the
                            // combined path. The returned handle is closed at once, because the key
                            // is reopened below.
                            key.CreateSubKey( regKey + "\\" + newKey )?.Close();

                            // Reopening the key confirms that it really exists instead of relying
                            // on CreateSubKey alone.
                            using ( RegistryKey testKey = key.OpenSubKey( regKey + "\\" + newKey ) )
                            {
                                if ( testKey != null )
                                {
                                    found = true;
                                }
                            }

                            if ( !found )
                            {
                                errMsg = "Failed to create regkey " + regKey + "\\" + newKey + ".";
                                ret = false;
                            }
                        }
                    }
                }
                catch ( Exception e )
                {
                    ret = false;

                    Log.WriteError( e, "Error creating registry key: " + regKey, GetType().ToString(), MethodBase.GetCurrentMethod().Name );

                    errMsg = e.Message;
                }
            }

            Log.TraceEnd( GetType().ToString(), MethodBase.GetCurrentMethod().Name, new object[] { regKey, newKey, ret } );

            return ret;
        }


        /// <summary>
        /// Create a new sub-Wow64 key from the registry.
        /// </summary>
        /// <param name="regKey">Registry key to create new sub key in</param>
        /// <param name="newKey">Name of the new sub key</param>
        /// <param name="errMsg">Out parameter that receives the error message from any exception that has occurred. 
        /// If no error occurred, this will be an empty string.</param>
        /// <returns>Returns true if key was created</returns>
        public bool CreateWow64SubKey( string regKey, string newKey, out string errMsg )
        {
            // Same flow as CreateSubKey, but against the 32-bit view, which 64-bit Windows stores
            // under its WOW6432Node redirection.
            Log.TraceStart( GetType().ToString(), MethodBase.GetCurrentMethod().Name, new object[] { regKey, newKey } );

            bool ret = true;
            errMsg = "";

            try
            {
                // The view is fixed to 32-bit regardless of process bitness.
                using ( RegistryKey key = RegistryKey.OpenBaseKey( RegistryHive.LocalMachine, RegistryView.Registry32 ) )
                {
                    bool found = false;

                    // An existing key counts as success and is left untouched.
                    using ( RegistryKey testKey = key.OpenSubKey( regKey + "\\" + newKey ) )
                    {
                        if ( testKey != null )
                        {
                            found = true;
                        }
                    }

                    if ( !found )
                    {
                        // Creates any missing intermediate keys along the combined path.
                        key.CreateSubKey( regKey + "\\" + newKey )?.Close();

                        using ( RegistryKey testKey = key.OpenSubKey( regKey + "\\" + newKey ) )
                        {
                            if ( testKey != null )
                            {
                                found = true;
                            }
                        }

                        if ( !found )
                        {
                            errMsg = "Failed to create regkey " + regKey + "\\" + newKey + ".";
                            ret = false;
                        }
                    }
                }
            }
            catch ( Exception e )
            {
                ret = false;

                Log.WriteError( e, "Error creating registry key: " + regKey, GetType().ToString(), MethodBase.GetCurrentMethod().Name );

                errMsg = e.Message;
            }

            Log.TraceEnd( GetType().ToString(), MethodBase.GetCurrentMethod().Name, new object[] { regKey, newKey, ret } );

            return ret;
        }


        /// <summary>
        /// Delete a sub-key from the 64-bit registry.
        /// </summary>
        /// <param name="regKey">Registry key containing sub-key to be deleted.</param>
        /// <param name="newKey">Sub-key to be deleted</param>
        /// <param name="errMsg">Out parameter that receives the error message from any exception that has occurred. 
        /// If no error occurred, this will be an empty string.</param>
        /// <returns>Returns true if sub-key was deleted</returns>
        public bool DeleteSubKey( string regKey, string newKey, out string errMsg )
        {
            // A key that does not exist counts as success, so deleting twice returns true both
            // times.
            Log.TraceStart( GetType().ToString(), MethodBase.GetCurrentMethod().Name, new object[] { regKey, newKey } );

            bool ret = true;
            errMsg = "";

            try
            {
                using ( RegistryKey key = RegistryKey.OpenBaseKey( RegistryHive.LocalMachine, RegistryView.Registry64 ) )
                {
                    bool found = false;

                    // Checks first so that DeleteSubKeyTree is never called on a missing key.
                    using ( RegistryKey testKey = key.OpenSubKey( regKey + "\\" + newKey ) )
                    {
                        if ( testKey != null )
                        {
                            found = true;
                        }
                    }

                    if ( found )
                    {
                        // Removes the key together with all of its sub-keys and values.
                        key.DeleteSubKeyTree( regKey + "\\" + newKey );

                        // Reset so that the recheck below reflects only the state after the
                        // delete.
                        found = false;

                        // The key must no longer open after the delete, otherwise the call reports
                        // failure.
                        using ( RegistryKey testKey = key.OpenSubKey( regKey + "\\" + newKey ) )
                        {
                            if ( testKey != null )
                            {
                                found = true;
                            }
                        }

                        if ( found )
                        {
                            errMsg = "Failed to delete regkey " + regKey + "\\"+ newKey + ".";
                            ret = false;
                        }
                    }
                }
            }
            catch ( Exception e )
            {
                ret = false;

                Log.WriteError( e, "Error deleting registry key: " + regKey, GetType().ToString(), MethodBase.GetCurrentMethod().Name );

                errMsg = e.Message;
            }

            Log.TraceEnd( GetType().ToString(), MethodBase.GetCurrentMethod().Name, new object[] { regKey,newKey, ret } );

            return ret;
        }


        /// <summary>
        /// Delete a sub-key from the WOW64 registry.
        /// </summary>
        /// <param name="regKey">Registry key containing sub-key to be deleted.</param>
        /// <param name="newKey">Sub-key to be deleted</param>
        /// <param name="errMsg">Out parameter that receives the error message from any exception that has occurred. 
        /// If no error occurred, this will be an empty string.</param>
        /// <returns>Returns true if sub-key was deleted</returns>
        public bool DeleteWow64SubKey( string regKey, string newKey, out string errMsg )
        {
            // Mirrors DeleteSubKey for the 32-bit view. A missing key still returns true.
            Log.TraceStart( GetType().ToString(), MethodBase.GetCurrentMethod().Name, new object[] { regKey, newKey } );

            bool ret = true;
            errMsg = "";

            try
            {
                using ( RegistryKey key = RegistryKey.OpenBaseKey( RegistryHive.LocalMachine, RegistryView.Registry32 ) )
                {
                    bool found = false;

                    using ( RegistryKey testKey = key.OpenSubKey( regKey + "\\" + newKey ) )
                    {
                        if ( testKey != null )
                        {
                            found = true;
                        }
                    }

                    if ( found )
                    {
                        // Deletes the whole subtree under the 32-bit view.
                        key.DeleteSubKeyTree( regKey + "\\" + newKey );

                        found = false;

                        using ( RegistryKey testKey = key.OpenSubKey( regKey + "\\" + newKey ) )
                        {
                            if ( testKey != null )
                            {
                                found = true;
                            }
                        }

                        if ( found )
                        {
                            errMsg = "Failed to delete regkey " + regKey + "\\" + newKey + ".";
                            ret = false;
                        }
                    }
                }
            }
            catch ( Exception e )
            {
                ret = false;

                Log.WriteError( e, "Error deleting registry key: " + regKey, GetType().ToString(), MethodBase.GetCurrentMethod().Name );

                errMsg = e.Message;
            }

            Log.TraceEnd( GetType().ToString(), MethodBase.GetCurrentMethod().Name, new object[] { regKey, newKey, ret } );

            return ret;
        }


        /// <summary>
        /// Deletes a 64-bit version of the registry value.  This will not work on a 32-bit OS.
        /// </summary>
        /// <param name="regKey">The name key where the value will be deleted</param>
        /// <param name="valueName">The name of the value to be deleted.</param>
        /// <param name="errMsg">Out parameter that receives the error message from any exception that has occurred. 
        /// If no error occurred, this will be an empty string.</param>
        /// <returns>boolean value to indicate success</returns>
        public bool DeleteLocalMachineRegistryValue( string regKey, string valueName, out string errMsg )
        {
            // A missing value returns true, but a missing key returns false with an error message.
            Log.TraceStart( GetType().ToString(), MethodBase.GetCurrentMethod().Name, new object[] { regKey, valueName } );

            bool ret = true;
            errMsg = "";

            try
            {
                using ( RegistryKey key = RegistryKey.OpenBaseKey( 
                    RegistryHive.LocalMachine, RegistryView.Registry64 ) )
                {
                    // Opened writable because DeleteValue needs write access.
                    using ( RegistryKey subKey = key.OpenSubKey( regKey, true ) )
                    {
                        if ( subKey != null )
                        {
                            // GetValue returns null for an absent value, so the delete is skipped
                            // and the call still succeeds.
                            if( subKey.GetValue(valueName) != null)
                            {
                                subKey.DeleteValue( valueName );

                                // Reads the value again after the delete to confirm it is gone.
                                if(subKey.GetValue(valueName) != null)
                                {
                                    errMsg = "Failed to delete registry key " + regKey + "\\" + valueName + ".";
                                    ret = false;
                                }
                            }
                        }
                        else
                        {
                            errMsg = "Registry key " + regKey + " not found.";
                            ret = false;
                        }
                    }
                }
            }
            catch ( Exception e )
            {
                ret = false;

                Log.WriteError( e, "Error deleting registry value: " + regKey + "\\" + valueName, GetType().ToString(), MethodBase.GetCurrentMethod().Name );

                errMsg = e.Message;
            }

            Log.TraceEnd( GetType().ToString(), MethodBase.GetCurrentMethod().Name, new object[] { regKey, valueName, ret } );

            return ret;
        }


        /// <summary>
        /// Deletes a 32-bit version of a registry value.  This will only be used when called on a 64-bit OS.  On
        /// a 32-bit OS this will result in a failure.
        /// </summary>
        /// <param name="regKey">The key where the value will be deleted</param>
        /// <param name="valueName">The name of the value to be deleted.</param>
        /// <param name="errMsg">Out parameter that receives the error message from any exception that has occurred. 
        /// If no error occurred, this will be an empty string.</param>
        /// <returns>boolean value to indicate success</returns>
        public bool DeleteLocalMachineWow64RegistryValue( string regKey, string valueName, out string errMsg )
        {
            // Same rules as DeleteLocalMachineRegistryValue, applied to the 32-bit registry view.
            Log.TraceStart( GetType().ToString(), MethodBase.GetCurrentMethod().Name, new object[] { regKey, valueName } );

            bool ret = true;
            errMsg = "";

            try
            {
                // Uses the 32-bit registry view explicitly, whatever the process bitness.
                using ( RegistryKey baseKey = RegistryKey.OpenBaseKey( RegistryHive.LocalMachine, RegistryView.Registry32 ) )
                using ( RegistryKey key = baseKey.OpenSubKey( regKey, true ) )
                {
                    if ( key != null )
                    {
                        // An absent value is not an error. Only a missing key is reported as a
                        // failure.
                        if( key.GetValue(valueName) != null )
                        {
                            key.DeleteValue( valueName );
                            
                            if(key.GetValue(valueName) != null)
                            {
                                errMsg = "Failed to delete registry key " + regKey + "\\" + valueName + ".";
                                ret = false;
                            }
                        }
                    }
                    else
                    {
                        errMsg = "Registry key " + regKey + " not found.";
                        ret = false;
                    }

                }
            }
            catch ( Exception e )
            {
                ret = false;

                Log.WriteError( e, "Error deleting registry value: " + regKey + "\\" + valueName, GetType().ToString(), MethodBase.GetCurrentMethod().Name );

                errMsg = e.Message;
            }

            Log.TraceEnd( GetType().ToString(), MethodBase.GetCurrentMethod().Name, new object[] { regKey, valueName, ret } );

            return ret;
        }
        #endregion
    }
}
