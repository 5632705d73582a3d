/*
 * Per-entity storage contract bound to one class T, covering insert, update, delete, fetch by
 * primary key or predicate, and raw SQL. Predicates are Expression trees rather than plain
 * delegates, so an implementation can translate them instead of filtering loaded rows.
 */
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace welbeTra.Core.Common.Database.Abstractions
{
	interface IRepository<T> where T : class
	{

		Task<int> InsertOrReplaceAsync(T entity);

		Task<int> InsertAllAsync(IEnumerable<T> entities);

		Task<int> DeleteAsync(T entity);

		Task<int> DeleteAllAsync(List<T> entities);

		Task DeleteAsync(Expression<System.Func<T, bool>> expression);

		Task DeleteAllAsync();

		Task<T> Get(object pk);

		Task<T> Get(Expression<System.Func<T, bool>> predicate);

		Task<List<T>> GetAll(Expression<System.Func<T, bool>> predicate);

		Task<List<T>> GetAll();

		Task<List<T>> QueryAsync(string sql, params object[] args);

		Task<int> UpdateAll(IEnumerable<T> entity);

		Task<int> ExecuteAsync(string query, params object[] args);

		Task<long> ExecuteScalarAsync(string query, params object[] args);

		/// <summary>
		/// Generic overload for scalar results whose type is not long.
		/// </summary>
		Task<TResult> ExecuteScalarAsync<TResult>(string query, params object[] args);
	}
}
