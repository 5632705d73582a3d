/*
 * Repository for DepartmentServiceInfoEntity rows; it adds no members, so its queries and writes
 * come from BaseRepository over the given SQLite connection.
 */
using welbeTra.Core.Common.Database.Abstractions;
using welbeTra.Core.Common.Database.Repositories;
using welbeTra.Core.Units.Services.Entities;

namespace welbeTra.Core.Units.Services.Repositories
{
    internal class DepartmentServiceInfoRepository : BaseRepository<DepartmentServiceInfoEntity>
    {
        public DepartmentServiceInfoRepository(ISqliteConnectionService connection) : base(connection)
        {
        }
    }
}
