/*
 * Lists, checks, maps and removes network drive mappings by calling Windows' mpr.dll through
 * P/Invoke. GetAllMappedDrives asks GetMappedPath about each letter from A: to Z:. MapDrive and
 * UnMapDrive pass their call's result code to Succeeded, which turns a nonzero code into the
 * system's message, logs it and reports failure. The two IsValid methods only test text with
 * regular expressions and touch no drive, so input can be checked before mapping. Mapping and
 * unmapping both update the user profile, so the change outlasts the session.
 */
using EnvironmentSelectionUtility.Data.Logging;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;

namespace EnvironmentSelectionUtility.Data
{
    /// <summary>
    /// Reads, maps and unmaps network drives through Windows' network API. Drive letters take the
    /// "X:" form.
    /// </summary>
    public static class MappedDrives
    {
        #region Windows API

        /// <summary>
        /// Disk shares are the only resource type mapped here; 1 is Windows' value for a disk.
        /// </summary>
        private const int RESOURCETYPE_DISK = 1;
        /// <summary>
        /// With this flag a new mapping is remembered for later logons, and a removed one is also
        /// dropped from the profile.
        /// </summary>
        private const int CONNECT_UPDATE_PROFILE = 1;
        /// <summary>
        /// Windows' error code for a buffer that is too small for WNetGetConnection's answer.
        /// </summary>
        private const int ERROR_MORE_DATA = 234;

        /// <summary>
        /// The field order and Unicode strings follow Windows' NETRESOURCE layout, so reordering or
        /// retyping a field breaks the marshalled structure.
        /// </summary>
        [StructLayout( LayoutKind.Sequential, CharSet = CharSet.Unicode )]
        private struct NETRESOURCE
        {
            public int dwScope;
            public int dwType;
            public int dwDisplayType;
            public int dwUsage;
            public string lpLocalName;
            public string lpRemoteName;
            public string lpComment;
            public string lpProvider;
        }

        [DllImport( "mpr.dll", CharSet = CharSet.Unicode )]
        private static extern int WNetAddConnection2( ref NETRESOURCE netResource, string password, string username, int flags );

        [DllImport( "mpr.dll", CharSet = CharSet.Unicode )]
        private static extern int WNetCancelConnection2( string name, int flags, bool force );

        [DllImport( "mpr.dll", CharSet = CharSet.Unicode )]
        private static extern int WNetGetConnection( string localName, StringBuilder remoteName, ref int length );

        #endregion

        #region Logging

        private static SelvaVio.Logging.ILogger Log { get { return Logger.Instance.Log; } }

        #endregion

        #region Public Functions

        /// <summary>
        /// Gets every mapped drive, A: to Z:, keyed by letter.
        /// </summary>
        public static Dictionary<string, string> GetAllMappedDrives()
        {
            Log.TraceStart( typeof( MappedDrives ).Name, MethodBase.GetCurrentMethod().Name );

            Dictionary<string, string> drives = new Dictionary<string, string>();
            // A char plus ":" concatenates to keys such as "M:"; letters whose query gives "" are
            // left out, so the dictionary holds at most 26 entries.
            for ( char letter = 'A'; letter <= 'Z'; letter++ )
            {
                string path = GetMappedPath( letter + ":" );
                if ( path != "" )
                {
                    drives.Add( letter + ":", path );
                }
            }

            Log.TraceEnd( typeof( MappedDrives ).Name, MethodBase.GetCurrentMethod().Name, drives.Count.ToString() );
            return drives;
        }

        /// <summary>
        /// Gets the network path a drive letter is mapped to, or "" when it is not mapped.
        /// </summary>
        public static string GetMappedPath( string driveLetter )
        {
            // Length counts characters, and Windows sets it to the size it needs when the buffer
            // is too small.
            int length = 260;
            StringBuilder remoteName = new StringBuilder( length );
            int result = WNetGetConnection( driveLetter, remoteName, ref length );
            // A longer path gets one retry with the reported size; any other nonzero result, such
            // as an unmapped letter, yields "".
            if ( result == ERROR_MORE_DATA )
            {
                remoteName = new StringBuilder( length );
                result = WNetGetConnection( driveLetter, remoteName, ref length );
            }
            return result == 0 ? remoteName.ToString() : "";
        }

        public static bool IsValidDriveLetter( string driveLetter, out string errMsg )
        {
            errMsg = "";
            // One letter in either case and a colon: "x:" passes, while "X", "XY:", "X:\" and null
            // fail.
            if ( driveLetter == null || !Regex.IsMatch( driveLetter, "^[A-Za-z]:$" ) )
            {
                errMsg = "Invalid drive letter '" + driveLetter + "': expected a letter and a colon, such as X:.";
            }
            return errMsg == "";
        }

        /// <summary>
        /// A network path names a server and a share: \\server\share, optionally followed by folders.
        /// </summary>
        public static bool IsValidNetworkPath( string networkPath, out string errMsg )
        {
            errMsg = "";
            // Two backslashes, a server, a backslash and a share, then any folders and an optional
            // trailing backslash, with no segment empty or holding \ / : * ? " < > |. So
            // \\srv\share\docs\ passes, while \\srv, \\srv\\share and srv\share fail.
            if ( networkPath == null || !Regex.IsMatch( networkPath, @"^\\\\[^\\/:*?""<>|]+\\[^\\/:*?""<>|]+(\\[^\\/:*?""<>|]+)*\\?$" ) )
            {
                errMsg = "Invalid network path '" + networkPath + "': expected \\\\server\\share.";
            }
            return errMsg == "";
        }

        /// <summary>
        /// Maps the drive letter to the network path, keeping it for later logons.
        /// </summary>
        /// <param name="errMsg">The system's error text, or "" on success.</param>
        public static bool MapDrive( string driveLetter, string networkPath, out string errMsg )
        {
            Log.TraceStart( typeof( MappedDrives ).Name, MethodBase.GetCurrentMethod().Name, new object[] { driveLetter, networkPath } );

            NETRESOURCE netResource = new NETRESOURCE();
            netResource.dwType = RESOURCETYPE_DISK;
            netResource.lpLocalName = driveLetter;
            netResource.lpRemoteName = networkPath;
            // With null password and user name, Windows uses the default credentials of the
            // process's user.
            bool ret = Succeeded( WNetAddConnection2( ref netResource, null, null, CONNECT_UPDATE_PROFILE ), out errMsg );

            Log.TraceEnd( typeof( MappedDrives ).Name, MethodBase.GetCurrentMethod().Name, new object[] { driveLetter, networkPath, ret } );
            return ret;
        }

        /// <summary>
        /// Removes the drive's mapping; it fails while files on the drive are open.
        /// </summary>
        /// <param name="errMsg">The system's error text, or "" on success.</param>
        public static bool UnMapDrive( string driveLetter, out string errMsg )
        {
            Log.TraceStart( typeof( MappedDrives ).Name, MethodBase.GetCurrentMethod().Name, driveLetter );

            // False for force makes Windows refuse, not cut off, a connection that has open files.
            bool ret = Succeeded( WNetCancelConnection2( driveLetter, CONNECT_UPDATE_PROFILE, false ), out errMsg );

            Log.TraceEnd( typeof( MappedDrives ).Name, MethodBase.GetCurrentMethod().Name, new object[] { driveLetter, ret } );
            return ret;
        }

        #endregion

        #region Private Functions

        private static bool Succeeded( int result, out string errMsg )
        {
            // Win32Exception looks up the system's text for the code; success leaves errMsg as "".
            errMsg = result == 0 ? "" : new Win32Exception( result ).Message;
            if ( result != 0 )
            {
                Log.WriteError( "Network drive call failed (" + result + "): " + errMsg, typeof( MappedDrives ).Name, MethodBase.GetCurrentMethod().Name );
            }
            return result == 0;
        }

        #endregion
    }
}
