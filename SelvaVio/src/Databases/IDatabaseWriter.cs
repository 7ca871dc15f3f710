namespace SelvaVio.Databases
{
    /// <summary>
    /// Interface for  database writer methods.
    /// </summary>
    public interface IDatabaseWriter
    {
        /// <summary>
        /// Runs a write command and reports through the return value whether it succeeded.
        /// </summary>
        bool ExecuteCommand(string cmd);

        /// <summary>
        /// Checks whether a write command may be run before it is passed to ExecuteCommand.
        /// </summary>
        bool IsCommandSafe(string cmd);
    }
}
