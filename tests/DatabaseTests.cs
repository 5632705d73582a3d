/*
 * Exercises the repository layer against a real SQLite file. Each test builds repositories over
 * one SqliteConnectionService, writes entities, then reads them back through LINQ predicates, raw
 * SQL and a cache service. The connection service gets its file path from TempDatabase, so each
 * test instance has its own new file, which Dispose deletes afterwards. The second test also
 * checks that the code's SQL matches mixed-case Cyrillic text without regard to case, that
 * RAWNUMBER lets a formatted phone number match bare digits, and that DateTime values come back
 * with their milliseconds.
 */
using welbeTra.Core.Common.Database.Abstractions;
using welbeTra.Core.Common.Database.DbView;
using welbeTra.Core.Common.Database.Repositories;
using welbeTra.Core.Common.Database.Services;
using welbeTra.Core.Units.Discounts.Entities;
using welbeTra.Core.Units.Discounts.Enums;
using welbeTra.Core.Units.Discounts.Repositories;
using welbeTra.Core.Units.Discounts.Services.Implementation;
using welbeTra.Core.Units.Patients.Entities;
using welbeTra.Core.Units.Patients.Repositories;
using Xunit;

namespace welbeTra.Core.Tests
{
    /// <summary>
    /// The local database on a real SQLite file, reached through the repositories the code uses.
    /// </summary>
    public class DatabaseTests : IDisposable
    {
        /// <summary>
        /// The platform's part: where the database file lives.
        /// </summary>
        private class TempDatabase : IDatabaseConnectionService
        {
            /// <summary>
            /// A new GUID per instance keeps tests from sharing a file; xUnit creates a
            /// DatabaseTests instance for each test, so each test starts on an empty database.
            /// </summary>
            public readonly string Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid() + ".db");

            /// <summary>
            /// The database name is ignored, so every database the code opens resolves to this one
            /// file.
            /// </summary>
            public string GetConnection(string databaseName) => Path;
        }

        private readonly TempDatabase _file = new TempDatabase();
        private readonly SqliteConnectionService _connection;

        public DatabaseTests()
        {
            // The repositories, the data context and the query wrapper below all share this one
            // connection service over the temp file.
            _connection = new SqliteConnectionService(_file);
        }

        /// <summary>
        /// Runs when xUnit disposes the test instance, after the test has finished.
        /// </summary>
        public void Dispose() => File.Delete(_file.Path);

        /// <summary>
        /// Type, value and active flag are fixed, so tests vary only the id, name and dates; a null
        /// start or end leaves that side of the range open, as the order lookup below shows.
        /// </summary>
        private static DiscountEntity Discount(string id, string name, DateTime? start = null, DateTime? end = null) => new DiscountEntity
        {
            Id = id, Name = name, Type = DiscountTypeEnum.SumInclude, Value = 10, IsActive = true, DateStart = start, DateEnd = end
        };

        [Fact]
        public async Task Rows_are_upserted_by_key_and_found_and_deleted_by_predicate()
        {
            var discounts = new DiscountsRepository(_connection);

            // Key "1" is written twice and the second write replaces the row, so the count below
            // is 3, not 4, and the stored name is "new".
            await discounts.InsertOrReplaceAsync(Discount("1", "old"));
            await discounts.InsertOrReplaceAsync(Discount("1", "new"));
            await discounts.InsertAllAsync(new[] { Discount("2", "two"), Discount("3", "three") });
            var stored = await discounts.Get("1");
            Assert.Equal(3, (await discounts.GetAll()).Count);
            // The tuple also checks that the enum and bool columns round-trip, not just the name.
            Assert.Equal(("new", DiscountTypeEnum.SumInclude, true), (stored.Name, stored.Type, stored.IsActive));

            stored.Value = 7.5;
            // UpdateAll writes the changed row back by its key; the predicate overload of Get then
            // reads the new value.
            await discounts.UpdateAll(new[] { stored });
            Assert.Equal(7.5, (await discounts.Get(x => x.Name == "new")).Value);

            var ids = new List<string> { "2", "3" };
            // The predicate captures a local list; rows "2" and "3" match it.
            Assert.Equal(2, (await discounts.GetAll(x => ids.Contains(x.Id))).Count);
            // Deletes "two" and "three" by their prefix, leaving only row "1".
            await discounts.DeleteAsync(x => x.Name.StartsWith("t"));
            Assert.Equal(new[] { "1" }, (await discounts.GetAll()).Select(x => x.Id));
            // Raw SQL with a positional parameter sees the 7.5 written by UpdateAll, so the count
            // is 1.
            Assert.Equal(1, await discounts.ExecuteScalarAsync("SELECT COUNT(*) FROM Discounts WHERE Value = ?", 7.5));
        }

        /// <summary>
        /// DiscountCacheService.GetDiscountsForOrder's SQL, and the patient lookups of PatientCacheService.
        /// </summary>
        [Fact]
        public async Task The_codes_sql_gets_its_collation_like_rawnumber_and_datetime()
        {
            // Milliseconds are set so the DateStart check below shows the time survives the round
            // trip unrounded.
            var march = new DateTime(2024, 3, 1, 8, 30, 15, 250);
            // b runs for nine days from the start, a has no end, and old ends at the start; an
            // order four days later falls inside b and a only.
            await new DiscountsRepository(_connection).InsertAllAsync(new[]
            {
                Discount("b", "Бета", march, march.AddDays(9)), Discount("a", "альфа", march), Discount("old", "Гамма", null, march)
            });
            // Every discount is linked to the same department, so only the date range decides
            // which ones the order gets.
            await new DiscountDepartmentsRepository(_connection).InsertAllAsync(new[] { "a", "b", "old" }
                .Select(x => new DiscountDepartmentEntity { Id = x, DiscountId = x, DepartmentId = "dep" }));

            var found = await new DiscountCacheService(new DataContextService(_connection)).GetDiscountsForOrder("dep", new DateTime(2024, 3, 5, 12, 0, 0));

            // Lowercase а comes before uppercase Б here, which plain code-point ordering would
            // reverse, so the names are sorted without regard to case.
            Assert.Equal(new[] { "альфа", "Бета" }, found.Select(x => x.Name));
            Assert.Equal((march, DiscountTypeEnum.SumInclude), (found[0].DateStart, found[0].Type));

            var patients = new PatientRepository(_connection);
            await patients.InsertOrReplaceAsync(new PatientEntity { Id = "p", LastName = "Іваненко", Name = "Олена", Phone = "+38 (050) 123-45-67" });
            // SQLite's built-in LIKE and UPPER fold case only for ASCII, so matching a lowercase
            // pattern and an uppercased Cyrillic name shows the code's collation and functions are
            // in use.
            var byName = await patients.QueryAsync("SELECT * FROM Patients WHERE Name LIKE ? AND UPPER(LastName) LIKE ?", "%олена%", "%ІВАН%");
            // RAWNUMBER is applied to both sides, so the stored number with spaces, brackets and
            // dashes matches the bare digits passed in.
            var byPhone = await new QueryWrapper(_connection).QueryAsync<PatientFioView>(
                "SELECT * FROM Patients patient WHERE RAWNUMBER(patient.Phone) LIKE RAWNUMBER(?)", "380501234567");
            Assert.Equal("p", Assert.Single(byName).Id);
            // The view's ToString gives the last name, then the first name, separated by a space.
            Assert.Equal("Іваненко Олена", Assert.Single(byPhone).ToString());
        }
    }
}
