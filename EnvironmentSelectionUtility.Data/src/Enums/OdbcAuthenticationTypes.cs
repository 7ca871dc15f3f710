/*
 * Names the two ODBC authentication modes, each with a short Description label.
 */
using System.ComponentModel;
using System.Text.Json.Serialization;

namespace EnvironmentSelectionUtility.Data.Enums
{
    /// <summary>
    /// Numbering starts at 1, so the default value zero matches no named member.
    /// </summary>
    public enum OdbcAuthenticationTypes
    {
        [Description("Windows")]
        WindowsAuthentication = 1,
        [Description("SQL")]
        SqlServerAuthentication = 2,
    }
}
