/*
 * Loads the service lines of one order as flat view rows through raw SQL run by the data context's
 * query wrapper. Each line is joined to its service for the code, name and PLU, and to its order
 * for the discount id. Either all lines are returned or only those not yet refunded.
 */
using welbeTra.Core.Common.Database.Abstractions;
using welbeTra.Core.Units.Orders.DbViews;
using welbeTra.Core.Units.Orders.Services.Abstractions;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace welbeTra.Core.Units.Orders.Services.Implementation
{
    internal class OrderServiceCacheService : IOrderServiceCacheService
    {
        private readonly IDataContextService _dataContextService;

        /// <summary>
        /// Both joins are LEFT JOINs, so a line whose service or order row is absent is still
        /// returned, with null service fields or discount id; the single ? placeholder takes the
        /// order id.
        /// </summary>
        private readonly string GetAllOrderServicesQuery = @"SELECT
            orderservice.Id as Id,
            orderservice.OrderId as OrderId,
            orderservice.ServiceId as ServiceId,
            service.Code as Code,
            service.Name as Name,
            service.Plu as Plu,
            orders.DiscountId as DiscountId,
            orderservice.Price as Price,
            orderservice.Amount as Amount,
            orderservice.DiscountAmount as DiscountAmount,
            orderservice.IsRefunded as IsRefunded,
            orderservice.OrderRefundId as OrderRefundId,
            orderservice.WorkingDays as WorkingDays,
            orderservice.IsDiscountAllowed as IsDiscountAllowed,
            orderservice.Questions as Questions
            FROM OrderService orderservice
            LEFT JOIN Services service ON (service.Id = orderservice.ServiceId)
            LEFT JOIN Orders orders ON (orders.Id = orderservice.OrderId)
            WHERE orderservice.OrderId = ?";

        /// <summary>
        /// Identical to the query above except for the extra IsRefunded = 0 condition, which drops
        /// refunded lines.
        /// </summary>
        private readonly string GetNotRefundOrderServicesQuery = @"SELECT
            orderservice.Id as Id,
            orderservice.OrderId as OrderId,
            orderservice.ServiceId as ServiceId,
            service.Code as Code,
            service.Name as Name,
            service.Plu as Plu,
            orders.DiscountId as DiscountId,
            orderservice.Price as Price,
            orderservice.Amount as Amount,
            orderservice.DiscountAmount as DiscountAmount,
            orderservice.IsRefunded as IsRefunded,
            orderservice.OrderRefundId as OrderRefundId,
            orderservice.WorkingDays as WorkingDays,
            orderservice.IsDiscountAllowed as IsDiscountAllowed,
            orderservice.Questions as Questions
            FROM OrderService orderservice
            LEFT JOIN Services service ON (service.Id = orderservice.ServiceId)
            LEFT JOIN Orders orders ON (orders.Id = orderservice.OrderId)
            WHERE orderservice.OrderId = ? AND orderservice.IsRefunded = 0";

        public OrderServiceCacheService(IDataContextService dataContextService)
        {
            _dataContextService = dataContextService;
        }

        public Task<List<OrderServiceView>> GetAllOrderServices(string orderId)
        {
            // The order id is passed as the query argument rather than joined into the SQL text.
            return _dataContextService.QueryWrapper.QueryAsync<OrderServiceView>(GetAllOrderServicesQuery, orderId);
        }

        public Task<List<OrderServiceView>> GetNotRefundedOrderServices(string orderId)
        {
            // For an order with three lines, one of them refunded, this returns two rows, whereas
            // GetAllOrderServices returns all three.
            return _dataContextService.QueryWrapper.QueryAsync<OrderServiceView>(GetNotRefundOrderServicesQuery, orderId);
        }
    }
}
