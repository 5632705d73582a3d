using System.Collections.Generic;
using System.Threading.Tasks;
using welbeTra.Core.Common.Database.Abstractions;

namespace welbeTra.Core.Common.Database.Repositories
{
    /// <summary>
    /// Free queries over any table or view, on the same connection as the repositories.
    /// </summary>
    internal class QueryWrapper : IQueryWrapper
    {
        private readonly ISqliteConnectionService _connection;

        public QueryWrapper(ISqliteConnectionService connection)
        {
            _connection = connection;
        }

        public Task<List<T>> QueryAsync<T>(string sql, params object[] args) where T : class => _connection.QueryAsync<T>(sql, args);

        public Task<long> ExecuteScalarAsync<T>(string sql, params object[] args) where T : class => _connection.ExecuteScalarAsync(sql, args);
    }
}
