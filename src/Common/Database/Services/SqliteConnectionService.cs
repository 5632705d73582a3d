using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Data.Sqlite;
using welbeTra.Core.Common.Database.Abstractions;
using welbeTra.Core.Settings;

namespace welbeTra.Core.Common.Database.Services
{
    /// <summary>
    /// The local SQLite database file the platform names. One connection is opened on first use and
    /// calls take turns on it, so concurrent callers never run at the same time. Every [Table] class
    /// is created then; tables and columns follow the [Table], [Key] and [NotMapped] attributes.
    /// </summary>
    internal class SqliteConnectionService : ISqliteConnectionService
    {
        /// <summary>
        /// Fixed-width text that SQLite's datetime() parses and that sorts in time order.
        /// </summary>
        private const string DateFormat = "yyyy-MM-dd HH:mm:ss.fffffff";

        private static readonly ConcurrentDictionary<Type, TableMap> Maps = new ConcurrentDictionary<Type, TableMap>();

        private static readonly Lazy<List<TableMap>> EntityMaps = new Lazy<List<TableMap>>(() => typeof(SqliteConnectionService).Assembly.GetTypes()
            .Where(t => t.IsClass && !t.IsAbstract && t.GetCustomAttribute<TableAttribute>() != null)
            .Select(Map)
            .Where(m => m.Columns.Length > 0)
            .ToList());

        private readonly IDatabaseConnectionService _databaseConnection;

        private readonly SemaphoreSlim _blocker = new SemaphoreSlim(1);

        private SqliteConnection _connection;

        public SqliteConnectionService(IDatabaseConnectionService databaseConnection)
        {
            _databaseConnection = databaseConnection;
        }

        #region ISqliteConnectionService

        public Task<int> InsertOrReplaceAsync<T>(T obj) where T : class => InsertAllAsync(new[] { obj });

        public Task<int> InsertAllAsync<T>(IEnumerable<T> list) where T : class => Run(connection =>
        {
            var map = Map(typeof(T));
            var sql = $"INSERT OR REPLACE INTO \"{map.Name}\" ({string.Join(", ", map.Columns.Select(c => $"\"{c.Name}\""))}) " +
                      $"VALUES ({string.Join(", ", map.Columns.Select(c => "?"))})";
            return ExecuteEach(connection, sql, list, x => map.Columns.Select(c => c.GetValue(x)).ToArray());
        });

        public Task<int> UpdateAll<T>(IEnumerable<T> entity) where T : class => Run(connection =>
        {
            var map = Map(typeof(T));
            var columns = map.Columns.Where(c => c != map.Key).ToList();
            var sql = $"UPDATE \"{map.Name}\" SET {string.Join(", ", columns.Select(c => $"\"{c.Name}\" = ?"))} WHERE \"{map.Key.Name}\" = ?";
            return ExecuteEach(connection, sql, entity, x => columns.Append(map.Key).Select(c => c.GetValue(x)).ToArray());
        });

        public Task<int> DeleteAsync<T>(T obj) where T : class => Run(connection =>
        {
            var map = Map(typeof(T));
            return Execute(connection, DeleteByKey(map), map.Key.GetValue(obj));
        });

        /// <summary>
        /// Filters the whole table in memory and deletes the matching rows by key.
        /// </summary>
        public Task DeleteAsync<T>(Expression<Func<T, bool>> expression) where T : class => Run(connection =>
        {
            var map = Map(typeof(T));
            var rows = Query<T>(connection, $"SELECT * FROM \"{map.Name}\"").Where(expression.Compile());
            return ExecuteEach(connection, DeleteByKey(map), rows, x => new[] { map.Key.GetValue(x) });
        });

        public Task<int> DeleteAllAsync(string tableName, IEnumerable<int> pkIds) => Run(connection =>
            ExecuteEach(connection, DeleteByKey(EntityMaps.Value.First(m => m.Name == tableName)), pkIds, x => new object[] { x }));

        public Task<int> DeleteAllAsync(string tableName) => Run(connection => Execute(connection, $"DELETE FROM \"{tableName}\""));

        /// <summary>
        /// Null when no row has that key.
        /// </summary>
        public Task<T> GetAsync<T>(object pk) where T : class => Run(connection =>
        {
            var map = Map(typeof(T));
            return Query<T>(connection, $"SELECT * FROM \"{map.Name}\" WHERE \"{map.Key.Name}\" = ?", pk).FirstOrDefault();
        });

        public async Task<T> GetWithPredicateAsync<T>(Expression<Func<T, bool>> predicate) where T : class
            => (await GetAllWithPredicateAsync(predicate).ConfigureAwait(false)).FirstOrDefault();

        /// <summary>
        /// Filters the whole table in memory with the compiled predicate.
        /// </summary>
        public async Task<List<T>> GetAllWithPredicateAsync<T>(Expression<Func<T, bool>> predicate) where T : class
            => (await GetAll<T>().ConfigureAwait(false)).Where(predicate.Compile()).ToList();

        public Task<List<T>> GetAll<T>() where T : class => Run(connection => Query<T>(connection, $"SELECT * FROM \"{Map(typeof(T)).Name}\""));

        public Task<List<T>> QueryAsync<T>(string sql, params object[] args) where T : class => Run(connection => Query<T>(connection, sql, args));

        public Task<List<T>> QueryAsync<T>(string query) where T : class => QueryAsync<T>(query, new object[0]);

        /// <summary>
        /// NULL, or no row, gives 0.
        /// </summary>
        public Task<long> ExecuteScalarAsync(string query, params object[] args) => Run(connection =>
        {
            using (var command = Command(connection, query, args))
            {
                var value = command.ExecuteScalar();
                return value == null || value is DBNull ? 0 : Convert.ToInt64(value, CultureInfo.InvariantCulture);
            }
        });

        public Task<int> ExecuteAsync(string query, params object[] args) => Run(connection => Execute(connection, query, args));

        #endregion

        #region Connection

        /// <summary>
        /// Runs the work on the pool, once every earlier call has finished.
        /// </summary>
        private async Task<TResult> Run<TResult>(Func<SqliteConnection, TResult> work)
        {
            await _blocker.WaitAsync().ConfigureAwait(false);
            try
            {
                return await Task.Run(() => work(_connection ?? (_connection = Open()))).ConfigureAwait(false);
            }
            finally
            {
                _blocker.Release();
            }
        }

        /// <summary>
        /// Adds what the code's own SQL relies on beyond SQLite's built-ins: the UTF8CI collation,
        /// a LIKE that ignores case in any alphabet (the built-in one only does it for ASCII) and
        /// RAWNUMBER, the digits of a phone number. Then creates the missing entity tables.
        /// </summary>
        private SqliteConnection Open()
        {
            var path = _databaseConnection.GetConnection(AppSettings.DatabaseName);
            var connection = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = path }.ToString());
            connection.Open();
            connection.CreateCollation("UTF8CI", (x, y) => CultureInfo.InvariantCulture.CompareInfo.Compare(x, y, CompareOptions.IgnoreCase));
            connection.CreateFunction<string, string, bool?>("like", Like, true);
            connection.CreateFunction<string, string>("RAWNUMBER", x => x == null ? null : new string(x.Where(char.IsDigit).ToArray()), true);

            foreach (var map in EntityMaps.Value)
            {
                var columns = map.Columns.Select(c => $"\"{c.Name}\" {SqlType(c.PropertyType)}{(c == map.Key ? " PRIMARY KEY" : "")}");
                Execute(connection, $"CREATE TABLE IF NOT EXISTS \"{map.Name}\" ({string.Join(", ", columns)})");
            }
            return connection;
        }

        /// <summary>
        /// like(X, Y) is "Y LIKE X": % stands for any run of characters and _ for one.
        /// </summary>
        private static bool? Like(string pattern, string value)
        {
            if (pattern == null || value == null)
                return null;
            var regex = "^" + Regex.Escape(pattern).Replace("%", ".*").Replace("_", ".") + "$";
            return Regex.IsMatch(value, regex, RegexOptions.IgnoreCase | RegexOptions.Singleline | RegexOptions.CultureInvariant);
        }

        private static int Execute(SqliteConnection connection, string sql, params object[] args)
        {
            using (var command = Command(connection, sql, args))
                return command.ExecuteNonQuery();
        }

        /// <summary>
        /// One statement per item, all in one transaction.
        /// </summary>
        private static int ExecuteEach<TItem>(SqliteConnection connection, string sql, IEnumerable<TItem> items, Func<TItem, object[]> values)
        {
            using (var transaction = connection.BeginTransaction())
            using (var command = Command(connection, sql))
            {
                command.Transaction = transaction;
                var count = 0;
                foreach (var item in items)
                {
                    Bind(command, values(item));
                    count += command.ExecuteNonQuery();
                }
                transaction.Commit();
                return count;
            }
        }

        private static List<T> Query<T>(SqliteConnection connection, string sql, params object[] args)
        {
            var map = Map(typeof(T));
            using (var command = Command(connection, sql, args))
            using (var reader = command.ExecuteReader())
            {
                var properties = Enumerable.Range(0, reader.FieldCount).Select(i => map.Find(reader.GetName(i))).ToArray();
                // SELECT * over a join names a column twice (Id); the first table's is the one meant.
                for (var i = 0; i < properties.Length; i++)
                    if (Array.IndexOf(properties, properties[i]) < i)
                        properties[i] = null;
                var result = new List<T>();
                while (reader.Read())
                {
                    var item = (T)Activator.CreateInstance(typeof(T), true);
                    for (var i = 0; i < properties.Length; i++)
                        properties[i]?.SetValue(item, FromDb(reader.GetValue(i), properties[i].PropertyType));
                    result.Add(item);
                }
                return result;
            }
        }

        private static SqliteCommand Command(SqliteConnection connection, string sql, params object[] args)
        {
            var command = connection.CreateCommand();
            command.CommandText = NumberPlaceholders(sql);
            Bind(command, args);
            return command;
        }

        private static void Bind(SqliteCommand command, object[] args)
        {
            command.Parameters.Clear();
            for (var i = 0; i < (args?.Length ?? 0); i++)
                command.Parameters.AddWithValue("?" + (i + 1), ToDb(args[i]));
        }

        /// <summary>
        /// The code's SQL uses bare ? placeholders, which the driver cannot bind; they become ?1, ?2
        /// and so on in order. A ? inside quotes is text and stays.
        /// </summary>
        private static string NumberPlaceholders(string sql)
        {
            var builder = new StringBuilder(sql.Length + 16);
            var quote = '\0';
            var number = 0;
            foreach (var c in sql)
            {
                builder.Append(c);
                if (quote != '\0')
                {
                    if (c == quote)
                        quote = '\0';
                }
                else if (c == '\'' || c == '"')
                    quote = c;
                else if (c == '?')
                    builder.Append(++number);
            }
            return builder.ToString();
        }

        #endregion

        #region Mapping

        private static TableMap Map(Type type) => Maps.GetOrAdd(type, t => new TableMap(t));

        private static string DeleteByKey(TableMap map) => $"DELETE FROM \"{map.Name}\" WHERE \"{map.Key.Name}\" = ?";

        private static string SqlType(Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type == typeof(string) || type == typeof(DateTime))
                return "TEXT";
            if (type == typeof(double) || type == typeof(float) || type == typeof(decimal))
                return "REAL";
            return type == typeof(byte[]) ? "BLOB" : "INTEGER";
        }

        private static object ToDb(object value)
        {
            switch (value)
            {
                case null:
                    return DBNull.Value;
                case Enum e:
                    return Convert.ToInt64(e, CultureInfo.InvariantCulture);
                case DateTime d:
                    return d.ToString(DateFormat, CultureInfo.InvariantCulture);
                case decimal m:
                    return (double)m;
                default:
                    return value;
            }
        }

        /// <summary>
        /// NULL gives the type's default.
        /// </summary>
        private static object FromDb(object value, Type type)
        {
            if (value is DBNull)
                return null;
            var target = Nullable.GetUnderlyingType(type) ?? type;
            if (target.IsEnum)
                return Enum.ToObject(target, Convert.ToInt64(value, CultureInfo.InvariantCulture));
            if (target == typeof(DateTime))
                return DateTime.Parse(Convert.ToString(value, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
            return target.IsInstanceOfType(value) ? value : Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Table name, key and columns of a class: its public read/write properties without
        /// [NotMapped].
        /// </summary>
        private sealed class TableMap
        {
            public TableMap(Type type)
            {
                Name = type.GetCustomAttribute<TableAttribute>()?.Name ?? type.Name;
                Columns = type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                    .Where(p => p.GetGetMethod() != null && p.GetSetMethod() != null && p.GetIndexParameters().Length == 0
                                && p.GetCustomAttribute<NotMappedAttribute>() == null)
                    .GroupBy(p => p.Name, StringComparer.OrdinalIgnoreCase)
                    .Select(g => g.First())
                    .ToArray();
                Key = Columns.FirstOrDefault(p => p.GetCustomAttribute<KeyAttribute>() != null);
            }

            public string Name { get; }

            public PropertyInfo Key { get; }

            public PropertyInfo[] Columns { get; }

            public PropertyInfo Find(string column) => Columns.FirstOrDefault(p => string.Equals(p.Name, column, StringComparison.OrdinalIgnoreCase));
        }

        #endregion
    }
}
