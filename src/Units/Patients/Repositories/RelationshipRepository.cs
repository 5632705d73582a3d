/*
 * Repository for RelationshipEntity rows over the shared SQLite connection service; every
 * operation is inherited from BaseRepository.
 */
using welbeTra.Core.Common.Database.Abstractions;
using welbeTra.Core.Common.Database.Repositories;
using welbeTra.Core.Units.Patients.Entities;

namespace welbeTra.Core.Units.Patients.Repositories
{
    internal class RelationshipRepository : BaseRepository<RelationshipEntity>
    {
        public RelationshipRepository(ISqliteConnectionService connection) : base(connection)
        {
        }
    }
}
