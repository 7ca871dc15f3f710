namespace SelvaVio.Logging
{
    /// <summary>
    /// Interface for properties with paths to the log files.
    /// </summary>
    public interface ILogFileSet
    {
        /// <summary>
        /// One path per log level, so each level can be written to its own file.
        /// </summary>
        string TraceLogFile { get; }
        string DebugLogFile { get; }
        string InfoLogFile { get; }
        string WarningLogFile { get; }
        string ErrorLogFile { get; }
        string FatalLogFile { get; }
    }
}
