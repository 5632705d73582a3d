/*
 * Repository for ServiceCategoryEntity rows; it only forwards the SQLite connection service to
 * BaseRepository, which supplies its operations.
 */
using welbeTra.Core.Common.Database.Abstractions;
using welbeTra.Core.Common.Database.Repositories;
using welbeTra.Core.Units.Services.Entities;

namespace welbeTra.Core.Units.Services.Repositories
{
    internal class ServiceCategoriesRepository : BaseRepository<ServiceCategoryEntity>
    {
        public ServiceCategoriesRepository(ISqliteConnectionService connection) : base(connection)
        {
        }
    }
}
