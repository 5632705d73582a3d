/*
 * Data access for PatientAddressEntity rows, which pair a PatientId with an AddressId, using the
 * inherited BaseRepository operations over the SQLite connection service.
 */
using welbeTra.Core.Common.Database.Repositories;
using welbeTra.Core.Units.Addresses.Entities;
using welbeTra.Core.Common.Database.Abstractions;

namespace welbeTra.Core.Units.Addresses.Repositories
{
    internal class PatientAddressRepository : BaseRepository<PatientAddressEntity>
    {
        public PatientAddressRepository(ISqliteConnectionService connection) : base(connection)
        {
        }
    }
}
