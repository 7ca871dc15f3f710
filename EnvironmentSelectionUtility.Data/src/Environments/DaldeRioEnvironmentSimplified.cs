using EnvironmentSelectionUtility.Data.Enums;
using System;
using System.Collections.Generic;

namespace EnvironmentSelectionUtility.Data.Environments;

/// <summary>
/// A saved environment in which each part is only applied and compared when its matching Set flag
/// is true; the flags start false and only DetermineWhatToSet turns them on.
/// </summary>
public class DaldeRioEnvironmentSimplified : IDaldeRioEnvironment
{
    private DatabaseConnection _dbwcustConnection;
    private DatabaseConnection _dbwmatConnection;
    private string _globalParametersPath = "";
    private DatabaseConnection _mainConnection;
    private Dictionary<string, string> _mappedDrives;

    public DaldeRioEnvironmentSimplified()
    {
    }

    private string _name = "";
    private string _createdBy = "";
    private bool _setGlobalParametersPath;
    private bool _setMainConnection;
    private bool _setDbwcustConnection;
    private bool _setDbwmatConnection;
    private bool _setMappedDrives;
    public string Name
    {
        get => _name;
        set => _name = value;
    }

    public string CreatedBy
    {
        get => _createdBy;
        set => _createdBy = value;
    }
    public string GlobalParametersPath
    {
        get => _globalParametersPath;
        set => _globalParametersPath = value;
    }

    public DatabaseConnection MainConnection
    {
        get => _mainConnection;
        set => _mainConnection = value;
    }

    public DatabaseConnection DbwcustConnection
    {
        get => _dbwcustConnection;
        set => _dbwcustConnection = value;
    }

    public DatabaseConnection DbwmatConnection
    {
        get => _dbwmatConnection;
        set => _dbwmatConnection = value;
    }

    public Dictionary<string, string> MappedDrives
    {
        get => _mappedDrives;
        set => _mappedDrives = value;
    }

    public bool SetGlobalParametersPath => _setGlobalParametersPath;
    public bool SetMainConnection => _setMainConnection;

    public bool SetDbwcustConnection => _setDbwcustConnection;

    public bool SetDbwmatConnection => _setDbwmatConnection;

    public bool SetMappedDrives => _setMappedDrives;
    /// <summary>
    ///     This method will take a lot of guess work out when filling out this object.
    ///     There is no need to call this method other than to get a quick estimate of what
    ///     we want to change.
    /// </summary>
    public void DetermineWhatToSet()
    {
        // A path that is null, empty or only whitespace leaves the flag false, so a blank path
        // never counts as something to set.
        if (!String.IsNullOrEmpty(GlobalParametersPath) && !String.IsNullOrWhiteSpace(GlobalParametersPath))
        {
            _setGlobalParametersPath = true;
        }

        if (MainConnection != null)
        {
            _setMainConnection = true;
        }

        if (DbwcustConnection != null)
        {
            _setDbwcustConnection = true;
        }

        if (DbwmatConnection != null)
        {
            _setDbwmatConnection = true;
        }

        // An empty dictionary is treated like null, so a saved environment with no drives never
        // forces a drive comparison.
        if (MappedDrives != null && MappedDrives.Count > 0)
        {
            _setMappedDrives = true;
        }
    }

    /// <summary>
    ///     This method will check against the current global Environment and determine if this environment is in fact
    ///     the same environment currently set as the active environment
    /// </summary>
    public bool IsCurrentEnvironment()
    {
        // Starts as a match, and each enabled check can only clear it; once cleared, the later
        // checks are skipped by the isCurrentEnvironment guard.
        bool isCurrentEnvironment = true;
        IDaldeRioEnvironment currentEnvironment = Global.Instance.CurrentEnvironment;
        //check the global parameters path
        if (SetGlobalParametersPath && GlobalParametersPath.ToUpper() != currentEnvironment.GlobalParametersPath.ToUpper())
        {
            isCurrentEnvironment = false;
        }
        //check the main connection
        if (isCurrentEnvironment && SetMainConnection && !MainConnection.Equals(currentEnvironment.MainConnection))
        {
            isCurrentEnvironment = false;
        }
        //check the dbwcust connection
        if (isCurrentEnvironment && SetDbwcustConnection &&
            !DbwcustConnection.Equals(currentEnvironment.DbwcustConnection))
        {
            isCurrentEnvironment = false;
        }
        //check the dbwmat connection
        if (isCurrentEnvironment && SetDbwmatConnection && !DbwmatConnection.Equals(currentEnvironment.DbwmatConnection))
        {
            isCurrentEnvironment = false;
        }
        //Last, check the mapped drives (if they exists in the model)... both keys and values must be equal
        if (isCurrentEnvironment && SetMappedDrives)
        {
            // Only drives stored here are checked; extra drives in the current environment do not
            // stop a match, so {X: \\srv\a} matches a current {X: \\srv\a, Y: \\srv\b}.
            foreach (KeyValuePair<string, string> driveKvp in this.MappedDrives)
            {
                if (!currentEnvironment.MappedDrives.ContainsKey(driveKvp.Key))
                {
                    isCurrentEnvironment = false;
                    break;
                }
                string value = currentEnvironment.MappedDrives[driveKvp.Key];
                string newValue = driveKvp.Value;
                // Drive targets are compared case-insensitively, while the key lookup uses the
                // current dictionary's own comparer.
                if (value.ToUpper() != newValue.ToUpper())
                {
                    isCurrentEnvironment = false;
                    break;
                }
            }
        }
        return isCurrentEnvironment;
    }
}
