/*
 * Provides storage for order question entities; every query and write comes from BaseRepository,
 * and the constructor only forwards the connection service.
 */
using welbeTra.Core.Common.Database.Abstractions;
using welbeTra.Core.Common.Database.Repositories;
using welbeTra.Core.Units.Orders.Entities;

namespace welbeTra.Core.Units.Orders.Repositories
{
    internal class OrdersQuestionsRepository : BaseRepository<OrderQuestionEntity>
    {
        public OrdersQuestionsRepository(ISqliteConnectionService connection) : base(connection)
        {
        }
    }
}
