/*
 * Serves as the repository for order tube entities, taking every operation from BaseRepository and
 * handing the connection service to its constructor.
 */
using welbeTra.Core.Common.Database.Abstractions;
using welbeTra.Core.Common.Database.Repositories;
using welbeTra.Core.Units.Orders.Entities;

namespace welbeTra.Core.Units.Orders.Repositories
{
    internal class OrdersTubesRepository : BaseRepository<OrderTubeEntity>
    {
        public OrdersTubesRepository(ISqliteConnectionService connection) : base(connection)
        {
        }
    }
}
