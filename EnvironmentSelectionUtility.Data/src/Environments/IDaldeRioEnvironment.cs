/*
 * Describes a named environment: a global parameters path, three database connections, mapped
 * drives, and flags marking which of them apply. DaldeRioEnvironmentSimplified sets the flags in
 * DetermineWhatToSet, and IsCurrentEnvironment compares only flagged items, so call
 * DetermineWhatToSet first.
 */
using System.Collections.Generic;

namespace EnvironmentSelectionUtility.Data.Environments
{
    public interface IDaldeRioEnvironment
    {
        string Name { get;  }
        string CreatedBy { get; set; }
        string GlobalParametersPath { get; set; }
        DatabaseConnection MainConnection { get; }
        DatabaseConnection DbwcustConnection { get; }
        DatabaseConnection DbwmatConnection { get; }
        Dictionary<string, string> MappedDrives { get; }
        /// <summary>
        /// No setters here; DaldeRioEnvironmentSimplified changes these flags only inside
        /// DetermineWhatToSet.
        /// </summary>
        bool SetGlobalParametersPath { get; }
        bool SetMainConnection { get; }
        bool SetDbwcustConnection { get;  }
        bool SetDbwmatConnection { get; }
        bool SetMappedDrives { get;}
        bool IsCurrentEnvironment();
        void DetermineWhatToSet();
    }
}
