/*
 * Gives entity type T a typed repository whose methods forward to the shared
 * ISqliteConnectionService with T supplied, so SQL building, type mapping and queuing all live
 * there. Only two methods add logic: the list overload of DeleteAllAsync sums per-entity deletes,
 * and the generic ExecuteScalarAsync converts the long result.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq.Expressions;
using System.Reflection;
using System.Threading.Tasks;
using welbeTra.Core.Common.Database.Abstractions;

namespace welbeTra.Core.Common.Database.Repositories
{
    /// <summary>
    /// Storage for one entity table. Every call goes to the shared connection service.
    /// </summary>
    internal class BaseRepository<T> : IRepository<T> where T : class, new()
    {
        protected readonly ISqliteConnectionService Connection;

        public BaseRepository(ISqliteConnectionService connection)
        {
            Connection = connection;
        }

        /// <summary>
        /// Uses the same rule as the service, the [Table] name or else the class name, so
        /// DeleteAllAsync() clears the table that was created for T.
        /// </summary>
        private static string TableName => typeof(T).GetCustomAttribute<TableAttribute>()?.Name ?? typeof(T).Name;

        public Task<int> InsertOrReplaceAsync(T entity) => Connection.InsertOrReplaceAsync(entity);

        public Task<int> InsertAllAsync(IEnumerable<T> entities) => Connection.InsertAllAsync(entities);

        public Task<int> DeleteAsync(T entity) => Connection.DeleteAsync(entity);

        /// <summary>
        /// Each delete is its own queued call with no shared transaction, so a failure keeps the
        /// earlier deletes. For example, three entities with one already gone give 2, and an empty
        /// list gives 0.
        /// </summary>
        public async Task<int> DeleteAllAsync(List<T> entities)
        {
            var count = 0;
            foreach (var entity in entities)
                count += await Connection.DeleteAsync(entity);
            return count;
        }

        public Task DeleteAsync(Expression<Func<T, bool>> expression) => Connection.DeleteAsync(expression);

        public Task DeleteAllAsync() => Connection.DeleteAllAsync(TableName);

        public Task<T> Get(object pk) => Connection.GetAsync<T>(pk);

        public Task<T> Get(Expression<Func<T, bool>> predicate) => Connection.GetWithPredicateAsync(predicate);

        public Task<List<T>> GetAll(Expression<Func<T, bool>> predicate) => Connection.GetAllWithPredicateAsync(predicate);

        public Task<List<T>> GetAll() => Connection.GetAll<T>();

        public Task<List<T>> QueryAsync(string sql, params object[] args) => Connection.QueryAsync<T>(sql, args);

        public Task<int> UpdateAll(IEnumerable<T> entity) => Connection.UpdateAll(entity);

        public Task<int> ExecuteAsync(string query, params object[] args) => Connection.ExecuteAsync(query, args);

        public Task<long> ExecuteScalarAsync(string query, params object[] args) => Connection.ExecuteScalarAsync(query, args);

        /// <summary>
        /// The scalar converted to TResult.
        /// </summary>
        public async Task<TResult> ExecuteScalarAsync<TResult>(string query, params object[] args)
        {
            var value = await Connection.ExecuteScalarAsync(query, args);
            // NULL or no row arrives as 0, so it converts to 0 or false. A long too big for
            // TResult, such as 5000000000 for int, throws OverflowException.
            return (TResult)Convert.ChangeType(value, typeof(TResult));
        }
    }
}
