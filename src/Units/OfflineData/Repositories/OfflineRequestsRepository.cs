/*
 * Stores offline request rows over the given SQLite connection service and takes all of its data
 * access from the shared base repository.
 */
using MvvmCross.Platform;
using welbeTra.Core.Common.Abstractions;
using welbeTra.Core.Common.Database.Abstractions;
using welbeTra.Core.Common.Database.Repositories;
using welbeTra.Core.Units.OfflineData.Entities;

namespace welbeTra.Core.Units.OfflineData.Repositories
{
    class OfflineRequestsRepository : BaseRepository<OfflineRequestEntity>
    {
        public OfflineRequestsRepository(ISqliteConnectionService connection) : base(connection) { }
    }
}
