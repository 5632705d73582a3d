/*
 * Repository for ServiceEntity rows; BaseRepository provides all of its operations over the given
 * SQLite connection.
 */
using welbeTra.Core.Common.Database.Abstractions;
using welbeTra.Core.Common.Database.Repositories;
using welbeTra.Core.Units.Services.Entities;


namespace welbeTra.Core.Units.Services.Repositories
{
    internal class ServicesRepository : BaseRepository<ServiceEntity>
    {
        public ServicesRepository(ISqliteConnectionService connection) : base(connection)
        {
        }
    }
}
