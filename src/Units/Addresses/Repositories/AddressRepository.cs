/*
 * Data access for AddressEntity rows over the SQLite connection service, using only
 * BaseRepository's operations; it adds no members of its own.
 */
using welbeTra.Core.Common.Database.Repositories;
using welbeTra.Core.Units.Addresses.Entities;
using welbeTra.Core.Common.Database.Abstractions;

namespace welbeTra.Core.Units.Addresses.Repositories
{
    internal class AddressRepository : BaseRepository<AddressEntity>
    {
        public AddressRepository(ISqliteConnectionService connection) : base(connection)
        {
        }
    }
}
