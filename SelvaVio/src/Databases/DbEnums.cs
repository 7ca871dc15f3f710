namespace SelvaVio.Databases
{
    /// <summary>
    /// Kinds of database connection.
    /// </summary>
    public enum DbConnectionType
    {
        Odbc,
        FileDsn
    }

    /// <summary>
    /// How the connection authenticates, either with the Windows identity or with SQL credentials.
    /// </summary>
    public enum DbAuthenticationType
    {
        Trusted,
        Sql
    }
}
