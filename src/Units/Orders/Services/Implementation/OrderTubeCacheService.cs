/*
 * Reads the tubes of one order by filtering the tubes repository that the data context exposes;
 * nothing is held here between calls.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using welbeTra.Core.Common.Database.Abstractions;
using welbeTra.Core.Common.Enums;
using welbeTra.Core.Units.Orders.Entities;
using welbeTra.Core.Units.Orders.Services.Abstractions;

namespace welbeTra.Core.Units.Orders.Services.Implementation
{
    internal class OrderTubeCacheService : IOrderTubeCacheService
    {
        private readonly IDataContextService _dataContextService;

        public OrderTubeCacheService(IDataContextService dataContextService)
        {
            _dataContextService = dataContextService;
        }

        public Task<List<OrderTubeEntity>> GetOrderTubes(string orderId)
        {
            // Hands back the repository's task without awaiting it, so this method adds no async
            // state machine of its own.
            return _dataContextService.OrdersTubesRepository.GetAll(x => x.OrderId == orderId);
        }
    }
}
