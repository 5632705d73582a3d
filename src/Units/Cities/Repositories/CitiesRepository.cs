using welbeTra.Core.Common.Database.Abstractions;
using welbeTra.Core.Common.Database.Repositories;
using welbeTra.Core.Units.Cities.Entities;

namespace welbeTra.Core.Units.Cities.Repositories
{
    /// <summary>
    /// Storage for CityEntity rows, relying entirely on the base repository's behaviour.
    /// </summary>
    internal class CitiesRepository : BaseRepository<CityEntity>
    {
        public CitiesRepository(ISqliteConnectionService connection) : base(connection)
        {
        }
    }
}
