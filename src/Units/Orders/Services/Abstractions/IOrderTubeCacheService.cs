/*
 * Declares one async lookup returning the tube entities for a given order id.
 */
using System.Threading.Tasks;
using welbeTra.Core.Units.Orders.Entities;
using System.Collections.Generic;

namespace welbeTra.Core.Units.Orders.Services.Abstractions
{
    public interface IOrderTubeCacheService
	{
        Task<List<OrderTubeEntity>> GetOrderTubes(string orderId);
	}
}
