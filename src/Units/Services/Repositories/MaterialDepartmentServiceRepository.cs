/*
 * Repository for MaterialDepartmentServiceEntity rows, with behaviour inherited unchanged from
 * BaseRepository using the supplied SQLite connection service.
 */
using welbeTra.Core.Common.Database.Abstractions;
using welbeTra.Core.Common.Database.Repositories;
using welbeTra.Core.Units.Services.Entities;

namespace welbeTra.Core.Units.Services.Repositories
{
    internal class MaterialDepartmentServiceRepository : BaseRepository<MaterialDepartmentServiceEntity>
    {
        public MaterialDepartmentServiceRepository(ISqliteConnectionService connection) : base(connection)
        {
        }
    }
}
