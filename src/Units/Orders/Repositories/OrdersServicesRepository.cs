/*
 * Wraps order service entities in the shared BaseRepository; the constructor forwards its
 * connection service, and every operation is inherited.
 */
using welbeTra.Core.Common.Database.Abstractions;
using welbeTra.Core.Common.Database.Repositories;
using welbeTra.Core.Units.Orders.Entities;

namespace welbeTra.Core.Units.Orders.Repositories
{
    internal class OrdersServicesRepository : BaseRepository<OrderServiceEntity>
    {
        public OrdersServicesRepository(ISqliteConnectionService connection) : base(connection)
        {
        }
    }
}
