/*
 * Returns a connection string for the given database name.
 */
namespace welbeTra.Core.Common.Database.Abstractions
{
    public interface IDatabaseConnectionService
    {
        string GetConnection(string databaseName);
    }
}
