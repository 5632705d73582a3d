/*
 * Repository over DutyEntity rows that adds nothing to BaseRepository and is built on the given
 * SQLite connection service.
 */
using welbeTra.Core.Common.Database.Abstractions;
using welbeTra.Core.Common.Database.Repositories;
using welbeTra.Core.Units.Duties.Entities;

namespace welbeTra.Core.Units.Duties.Repositories
{
    internal class DutyRepository : BaseRepository<DutyEntity>
    {
        public DutyRepository(ISqliteConnectionService connection) : base(connection) { }
    }
}
