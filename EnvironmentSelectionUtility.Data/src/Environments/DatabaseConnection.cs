/*
 * Holds the ODBC settings for one database connection and decides when two such settings describe
 * the same connection. Equals compares DSN-file connections by OdbcName alone. Other connections
 * are compared by authentication type plus database, driver and server. Those last three go
 * through DBSettingEqual, which ignores case and lets a blank value on either side match anything.
 */
using EnvironmentSelectionUtility.Data.Enums;
using System;

namespace EnvironmentSelectionUtility.Data.Environments
{
    public class DatabaseConnection
    {
        #region Private Variables

        /// <summary>
        /// Every string starts empty and authentication starts as Windows, so a connection built
        /// field by field has no null strings unless a caller assigns one. Equals relies on this
        /// when it calls ToUpper on OdbcName without a null check.
        /// </summary>
        private string _odbcName = "";
        private string _odbcDriver = "";
        private OdbcAuthenticationTypes _odbcAuthentication = OdbcAuthenticationTypes.WindowsAuthentication;
        private string _odbcServer = "";
        private string _odbcDatabase = "";
        private bool _dsnFile;

        #endregion

        #region Public Properties

        public bool DsnFile
        {
            get { return _dsnFile; }
            set { _dsnFile = value; }
        }


        public string OdbcName
        {
            get { return _odbcName; }
            set { _odbcName = value; }
        }

        public string OdbcDriver
        {
            get { return _odbcDriver; }
            set { _odbcDriver = value; }
        }

        public OdbcAuthenticationTypes OdbcAuthentication
        {
            get { return _odbcAuthentication; }
            set { _odbcAuthentication = value; }
        }

        public string OdbcServer
        {
            get { return _odbcServer; }
            set { _odbcServer = value; }
        }

        public string OdbcDatabase
        {
            get { return _odbcDatabase; }
            set { _odbcDatabase = value; }
        }

        #endregion

        #region Functions

        public override bool Equals( object obj )
        {
            bool ret = false;

            if ( obj != null )
            {
                var db2 = obj as DatabaseConnection;             
                if ( db2 != null)
                {
                    if ( db2.DsnFile == this.DsnFile )
                    {
                        // Both sides have the same DsnFile flag at this point, so this side's
                        // value alone picks which comparison rule applies.
                        if ( db2.DsnFile )
                        {

                            if ( db2.OdbcName.ToUpper() == OdbcName.ToUpper() )
                            {
                                ret = true;
                            }
                        }
                        else
                        {
                            // Authentication must match exactly, while the three strings may
                            // differ in case or be blank on one side. For example, server "SRV"
                            // against "" still counts as equal.
                            if ( db2.OdbcAuthentication == OdbcAuthentication &&
                              DBSettingEqual(db2.OdbcDatabase,OdbcDatabase) &&
                              DBSettingEqual( db2.OdbcDriver,OdbcDriver ) &&
                              DBSettingEqual( db2.OdbcServer,OdbcServer)  )
                            {
                                ret = true;
                            }
                        }
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Checks if setting1 and setting 2 are equal, but properly ignores what a null/empty value could be.
        /// </summary>
        /// <param name="setting1">First value to check</param>
        /// <param name="setting2">Value to check setting1 against.</param>
        private bool DBSettingEqual( string setting1, string setting2 )
        {
            bool ret = false;

            // The checks run in order. A case-insensitive match such as "abc" against "ABC" gives
            // true first, then a null or empty value on either side, then a whitespace-only value
            // such as "  " on either side. Two different non-blank values like "A" and "B" fall
            // through and stay false.
            if (setting1 != null && setting2 != null && setting1.ToUpper() == setting2.ToUpper())
            {
                ret = true;
            }
            else if(string.IsNullOrEmpty(setting1) || string.IsNullOrEmpty(setting2))
            {
                //If either is null, they are considered equal.
                ret = true;
            }
            else if (string.IsNullOrWhiteSpace(setting1) || string.IsNullOrWhiteSpace(setting2))
            {
                //If either is white space, they are considered equal.
                ret = true;
            }

            return ret;
        }
        #endregion
    }
}
