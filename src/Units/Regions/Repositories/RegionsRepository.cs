using welbeTra.Core.Common.Database.Abstractions;
using welbeTra.Core.Common.Database.Repositories;
using welbeTra.Core.Units.Regions.Entities;

namespace welbeTra.Core.Units.Regions.Repositories
{
    /// <summary>
    /// Storage for RegionEntity rows, relying entirely on the base repository's behaviour.
    /// </summary>
    internal class RegionsRepository : BaseRepository<RegionEntity>
    {
        public RegionsRepository(ISqliteConnectionService connection) : base(connection)
        {
        }
    }
}
