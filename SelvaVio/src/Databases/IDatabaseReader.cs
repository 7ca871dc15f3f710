using System.Data;

namespace SelvaVio.Databases
{
    /// <summary>
    /// Interface for database reader methods.
    /// </summary>
    public interface IDatabaseReader
    {
        /// <summary>
        /// Gets a single value from the database.
        /// </summary>
        string GetValue(string query);

        /// <summary>
        /// Returns a DataTable from the query.
        /// </summary>
        DataTable GetDataTable(string query);

        /// <summary>
        /// Returns a datatable from the query, using the specified query timeout.
        /// </summary>
        DataTable GetDataTable(string query, int timeout);

        /// <summary>
        /// Returns a datatable from the query and the time the query took.
        /// </summary>
        /// <param name="query">IN</param>
        /// <param name="queryTime">OUT</param>
        DataTable GetDataTable(string query, out decimal queryTime);

        /// <summary>
        /// Returns a datatable from the query and whether an error occurred.
        /// </summary>
        /// <param name="query">IN</param>
        /// <param name="err">OUT</param>
        DataTable GetDataTable(string query, out bool err);

        /// <summary>
        /// Returns a datatable from the query, using the specified query timeout,
        /// together with the time the query took and whether an error occurred.
        /// </summary>
        /// <param name="query">IN</param>
        /// <param name="timeout">IN</param>
        /// <param name="queryTime">OUT</param>
        /// <param name="error">OUT</param>
        DataTable GetDataTable(string query, int timeout, out decimal queryTime, out bool error);

        /// <summary>
        /// Checks if a query is 'safe' to execute.
        /// </summary>
        bool IsQuerySafe(string query);

        /// <summary>
        /// Determines if a specified table exists in the database.
        /// </summary>
        bool TableExists(string tableName);

        /// <summary>
        /// Determines if a specified field exists in the database.
        /// </summary>
        bool FieldExists(string tableName, string fieldName);
    }
}
