/*
 * Repository for OrderRefundEntity rows over the given SQLite connection; it declares no members
 * of its own, so all its operations come from BaseRepository.
 */
using welbeTra.Core.Common.Database.Abstractions;
using welbeTra.Core.Common.Database.Repositories;
using welbeTra.Core.Units.OrderRefunds.Entities;

namespace welbeTra.Core.Units.OrderRefunds.Repositories
{
    internal class OrderRefundsRepository : BaseRepository<OrderRefundEntity>
    {
        #region Constructors
        
        public OrderRefundsRepository(ISqliteConnectionService connection) : base(connection)
        {
        }

        #endregion
    }
}
