/*
 * Raw SQL with positional arguments: QueryAsync returns rows as List<T>, and ExecuteScalarAsync
 * returns one long value.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace welbeTra.Core.Common.Database.Abstractions
{
    interface IQueryWrapper
    {
        Task<List<T>> QueryAsync<T>(string sql, params object[] args) where T : class;

        Task<long> ExecuteScalarAsync<T>(string sql, params object[] args) where T :class;
    }
}
