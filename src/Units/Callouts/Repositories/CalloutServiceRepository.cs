/*
 * Repository for CalloutServiceEntity rows that only forwards the SQLite connection service to
 * BaseRepository and declares no members of its own.
 */
using welbeTra.Core.Common.Database.Abstractions;
using welbeTra.Core.Common.Database.Repositories;
using welbeTra.Core.Units.Callouts.Entities;

namespace welbeTra.Core.Units.Callouts.Repositories
{
    internal class CalloutServiceRepository : BaseRepository<CalloutServiceEntity>
    {
        public CalloutServiceRepository(ISqliteConnectionService connection) : base(connection)
        {
        }
    }
}
