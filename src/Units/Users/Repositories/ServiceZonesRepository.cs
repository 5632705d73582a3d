/*
 * Gives service zone entities their repository over the SQLite connection service; it declares
 * nothing beyond the constructor, so every operation is inherited from BaseRepository.
 */
using welbeTra.Core.Common.Database.Repositories;
using welbeTra.Core.Units.Users.Entities;
using welbeTra.Core.Common.Database.Abstractions;

namespace welbeTra.Core.Units.Users.Repositories
{
    internal class ServiceZonesRepository : BaseRepository<ServiceZoneEntity>
    {
        public ServiceZonesRepository(ISqliteConnectionService connection) : base(connection)
        {
        }
    }
}
