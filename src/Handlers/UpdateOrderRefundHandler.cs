/*
 * Applies an order refund pushed from the server to the local database and recomputes the parent
 * order's refund type. The refund row and the refund's services are upserted first. The order and
 * all of its services are then read back through the cache services, so the count includes this
 * message's changes. The order is saved and a change notice is sent only when at least one service
 * is refunded.
 */
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Platform;
using welbeTra.Core.Common.Abstractions;
using welbeTra.Core.Common.Database.Abstractions;
using welbeTra.Core.Common.Network.Rest.Models.Server;
using welbeTra.Core.Units.OrderRefunds.Mappers;
using welbeTra.Core.Units.OrderRefunds.Models;
using welbeTra.Core.Units.Orders.Mappers;
using welbeTra.Core.Units.Orders.Models;
using welbeTra.Core.Units.Orders.Services.Abstractions;

namespace welbeTra.Core.Handlers
{
    class UpdateOrderRefundHandler : BaseSocketHandler
    {
        public override async Task HandleMessageAsync(ServerResponseData messageData)
        {
            var updatedOrderRefund = messageData.Data.ToObject<OrderRefund>();

            if (updatedOrderRefund?.Id == null)
                return;

            var orderCacheService = Mvx.Resolve<IOrderCacheService>();
            var orderServiceCacheService = Mvx.Resolve<IOrderServiceCacheService>();
            var databaseService = Mvx.Resolve<ISyncDataContextService>();

            await databaseService.OrderRefundEntitySyncService.InsertOrUpdateWithoutTime(new System.Collections.Generic.List<Units.OrderRefunds.Entities.OrderRefundEntity>
            {
                OrderRefundMapper.ToEntity(updatedOrderRefund)
            }).ConfigureAwait(false);

            await databaseService.OrderServiceEntitySyncService.InsertOrUpdate(OrderServiceMapper.ToEntities(updatedOrderRefund.OrderRefundServices));

            var order = await orderCacheService.GetOrder(updatedOrderRefund.OrderId);
            var orderServices = (await orderServiceCacheService.GetAllOrderServices(updatedOrderRefund.OrderId)).ToList();

            var refundedServicesCount = orderServices.Count(x => x.IsRefunded);
            // With no refunded services, the order keeps its stored refund type and no notice is
            // raised.
            if (refundedServicesCount == 0)
                return;

            // For example, 3 services with 3 refunded gives Full, and 1 refunded (1 < 3) gives
            // Partial.
            if (refundedServicesCount == orderServices.Count)
                order.RefundType = OrderRefundType.Full;
            if (refundedServicesCount < orderServices.Count)
                order.RefundType = OrderRefundType.Partial;

            // The order fetched above is written back with its new refund type before the view is
            // read, so the notice carries that type.
            await databaseService.OrderEntitySyncService.InsertOrUpdateWithoutTime(new System.Collections.Generic.List<Units.Orders.Entities.OrderEntity> { order });

            var notificationHub2 = Mvx.Resolve<IInternalNotificationHubService>();
            var updatedOrderView = await orderCacheService.GetOrderView(updatedOrderRefund.OrderId);
            notificationHub2.OrdersChanged(new[] { updatedOrderView });
        }
    }
}
