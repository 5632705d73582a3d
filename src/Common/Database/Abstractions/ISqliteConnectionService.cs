/*
 * Generic database calls in which the entity type is chosen per call rather than fixed per
 * instance, as IRepository<T> fixes it. Most members mirror IRepository<T>. The two DeleteAllAsync
 * overloads name a table by string, and one of them also takes a set of int primary keys.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace welbeTra.Core.Common.Database.Abstractions
{
    public interface ISqliteConnectionService
    {
        Task<int> InsertOrReplaceAsync<T>(T obj) where T : class;

        Task<int> InsertAllAsync<T>(IEnumerable<T> list) where T : class;

        Task<int> DeleteAsync<T>(T obj) where T : class;
        
        Task DeleteAsync<T>(Expression<Func<T, bool>> expression) where T : class;

        Task<int> DeleteAllAsync(string tableName, IEnumerable<int> pkIds) ;

        Task<int> DeleteAllAsync(string tableName);

        Task<T> GetAsync<T>(object pk) where T : class;

        Task<T> GetWithPredicateAsync<T>(Expression<Func<T, bool>> predicate) where T : class;

        Task<List<T>> GetAllWithPredicateAsync<T>(Expression<Func<T, bool>> predicate) where T : class;

        Task<List<T>> QueryAsync<T>(string sql, params object[] args) where T : class;

        Task<List<T>> GetAll<T>() where T : class;

        Task<int> UpdateAll<T>(IEnumerable<T> entity) where T : class;

        Task<long> ExecuteScalarAsync(string query, params object[] args);

        Task<int> ExecuteAsync(string query, params object[] args);

        /// <summary>
        /// A call with only a SQL string binds here, because C# prefers this normal-form match over
        /// the params overload above; T must be given explicitly, since no argument fixes it.
        /// </summary>
        Task<List<T>> QueryAsync<T>(string query) where T : class;
    }
}
