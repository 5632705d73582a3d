/*
 * Internal repository that fixes BaseRepository to DepartmentCityEntity and passes the SQLite
 * connection service to it.
 */
using welbeTra.Core.Common.Database.Abstractions;
using welbeTra.Core.Common.Database.Repositories;
using welbeTra.Core.Units.Departments.Entities;

namespace welbeTra.Core.Units.Departments.Repositories
{
    class DepartmentCitiesRepository : BaseRepository<DepartmentCityEntity>
    {
        public DepartmentCitiesRepository(ISqliteConnectionService connection) : base(connection)
        {
        }
    }
}
