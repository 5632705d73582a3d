/*
 * Repository for PatientEntity rows over the shared SQLite connection service; every operation is
 * inherited from BaseRepository.
 */
using welbeTra.Core.Common.Database.Abstractions;
using welbeTra.Core.Common.Database.Repositories;
using welbeTra.Core.Units.Patients.Entities;

namespace welbeTra.Core.Units.Patients.Repositories
{
    internal class PatientRepository : BaseRepository<PatientEntity>
    {
        public PatientRepository(ISqliteConnectionService connection) : base(connection)
        {
        }
    }
}
