/*
 * Repository for ServiceComponentEntity rows, adding nothing beyond BaseRepository and passing the
 * SQLite connection service to it.
 */
using welbeTra.Core.Common.Database.Abstractions;
using welbeTra.Core.Common.Database.Repositories;
using welbeTra.Core.Units.Services.Entities;

namespace welbeTra.Core.Units.Services.Repositories
{
    internal class ServiceComponentRepository : BaseRepository<ServiceComponentEntity>
    {
        public ServiceComponentRepository(ISqliteConnectionService connection) : base(connection)
        {
        }
    }
}
