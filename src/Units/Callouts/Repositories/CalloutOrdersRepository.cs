/*
 * Repository for CalloutOrderEntity rows that adds nothing to BaseRepository beyond passing it the
 * SQLite connection service.
 */
using welbeTra.Core.Common.Database.Abstractions;
using welbeTra.Core.Common.Database.Repositories;
using welbeTra.Core.Units.Callouts.Entities;

namespace welbeTra.Core.Units.Callouts.Repositories
{
    internal class CalloutOrdersRepository : BaseRepository<CalloutOrderEntity>
    {
        public CalloutOrdersRepository(ISqliteConnectionService connection) : base(connection)
        {
        }
    }
}
