namespace SelvaVio.Logging
{
    /// <summary>
    /// Interface for managing log files.
    /// </summary>
    public interface IManageLogFiles
    {
        /// <summary>
        /// Read only here; the value is changed through SetLogDays.
        /// </summary>
        int DaysToKeepLogs { get; }

        /// <summary>
        /// Sets the number of days to keep log files.
        /// </summary>
        /// <param name="days"></param>
        void SetLogDays(int days);
        /// <summary>
        /// Deletes any log files that are older than the number of days specified in DaysToKeepLogs.
        /// </summary>
        void RemoveOldLogs();

        /// <summary>
        /// Each Zip method returns a string, which callers receive after the logs are zipped.
        /// </summary>
        string ZipAllLogs();

        /// <summary>
        /// Covers only the logs of the current session, a narrower set than ZipTodaysLogs or
        /// ZipAllLogs.
        /// </summary>
        string ZipSessionLogs();
        string ZipTodaysLogs();
    }
}
