namespace SelvaVio.Logging
{
    /// <summary>
    /// Interface for logging level enabling and disabling methods.
    /// </summary>
    public interface IEnableDisableLogging
    {
        /// <summary>
        /// Levels are switched in pairs, so Debug and Trace cannot be toggled separately here.
        /// </summary>
        void DisableDebugAndTraceLogging();
        void DisableErrorAndFatalLogging();
        void DisableInfoAndWarningLogging();

        void EnableDebugAndTraceLogging();
        void EnableErrorAndFatalLogging();
        void EnableInfoAndWarningLogging();

        /// <summary>
        /// There is no matching check for Error and Fatal, or for Warning and Trace.
        /// </summary>
        bool IsDebugEnabled();
        /// <summary>
        /// Determines if INFO level logging is enabled.
        /// </summary>
        bool IsInfoEnabled();
    }
}
