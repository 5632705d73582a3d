/*
 * Internal repository that fixes BaseRepository to DepartmentEntity and passes the SQLite
 * connection service to it.
 */
using welbeTra.Core.Common.Database.Abstractions;
using welbeTra.Core.Common.Database.Repositories;
using welbeTra.Core.Units.Departments.Entities;

namespace welbeTra.Core.Units.Departments.Repositories
{
    class DepartmentsRepository: BaseRepository<DepartmentEntity>
    {
        public DepartmentsRepository(ISqliteConnectionService connection) : base(connection)
        {
        }
    }
}
