/*
 * Repository for ClinicEntity rows that adds nothing of its own and takes all data access from
 * BaseRepository over the given SQLite connection service.
 */
using welbeTra.Core.Common.Database.Abstractions;
using welbeTra.Core.Common.Database.Repositories;
using welbeTra.Core.Units.Clinics.Entities;

namespace welbeTra.Core.Units.Clinics.Repositories
{
    internal class ClinicsRepository : BaseRepository<ClinicEntity>
    {
        public ClinicsRepository(ISqliteConnectionService connection) : base(connection)
        {
        }
    }
}
