/*
 * Declares two async per-order queries returning service views: one for all of the order's
 * services and one for only those not refunded.
 */
using welbeTra.Core.Units.Orders.DbViews;
using welbeTra.Core.Units.Orders.Entities;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace welbeTra.Core.Units.Orders.Services.Abstractions
{
    public interface IOrderServiceCacheService
    {
        Task<List<OrderServiceView>> GetAllOrderServices(string orderId);

        Task<List<OrderServiceView>> GetNotRefundedOrderServices(string orderId);
    }
}
