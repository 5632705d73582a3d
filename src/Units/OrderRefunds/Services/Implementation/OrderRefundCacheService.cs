/*
 * Reads order refund records from the local data store through the injected data context service.
 * Paged reads run a raw SQL query on its query wrapper, and single lookups filter its refunds
 * repository by id.
 */
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;
using welbeTra.Core.Common.Database.Abstractions;
using welbeTra.Core.Common.Extensions;
using welbeTra.Core.Units.OrderRefunds.Entities;
using welbeTra.Core.Units.OrderRefunds.Services.Abstractions;

namespace welbeTra.Core.Units.OrderRefunds.Services.Implementation
{
    internal class OrderRefundCacheService : IOrderRefundCacheService
    {
        private readonly IDataContextService _dataContextService;

        /// <summary>
        /// The two placeholders bind by position, row limit first and offset second; nameof turns
        /// the identifier into the plain text "OrderRefunds" for the table name.
        /// </summary>
        private readonly string OrderRefundsQuery =
            $"SELECT* FROM {nameof(OrderRefunds)} LIMIT ? OFFSET ?";

        public OrderRefundCacheService(IDataContextService dataContextService)
        {
            _dataContextService = dataContextService;
        }

        public Task<List<OrderRefundEntity>> GetOrderRefunds(int offset, int limit = 20)
        {
            // Arguments are passed limit first to match the placeholder order, so offset 40 with
            // the default limit of 20 asks for at most 20 rows after skipping 40.
            return _dataContextService.QueryWrapper.QueryAsync<OrderRefundEntity>(OrderRefundsQuery, limit, offset);
        }

        public async Task<OrderRefundEntity> GetOrderRefund(string orderRefundId)
        {
            // FirstOrDefault yields null when no refund has that id.
            return (await _dataContextService.OrderRefundsRepository.GetAll(x => x.Id == orderRefundId))
                .FirstOrDefault();
        }
    }
}
