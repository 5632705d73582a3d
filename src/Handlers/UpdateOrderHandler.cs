/*
 * Applies an order update pushed from the server to the local sync database and then notifies the
 * app. The message payload is read as an Order, and payloads without an Id are dropped. A deleted
 * order has its order and order-service rows removed by order id and raises an orders-deleted
 * notice. Otherwise the order row is upserted, and its services, tubes and questions are each
 * rewritten by a delete keyed on the order id followed by an insert. The change notice goes out
 * last, carrying a view fetched from the order cache after all writes.
 */
using System;
using System.Threading.Tasks;
using MvvmCross.Platform;
using welbeTra.Core.Common.Abstractions;
using welbeTra.Core.Common.Database.Abstractions;
using welbeTra.Core.Common.Network.Rest.Models.Server;
using welbeTra.Core.Units.Orders.Mappers;
using welbeTra.Core.Units.Orders.Models;
using welbeTra.Core.Units.Orders.Services.Abstractions;

namespace welbeTra.Core.Handlers
{
    class UpdateOrderHandler : BaseSocketHandler
    {
        public override async Task HandleMessageAsync(ServerResponseData messageData)
        {
            var updatedOrder = messageData.Data.ToObject<Order>();

            // The null-conditional covers both a payload that deserializes to null and one with no
            // Id; either way nothing is written or announced.
            if (updatedOrder?.Id == null)
                return;

            var databaseService = Mvx.Resolve<ISyncDataContextService>();
            var orderCacheService = Mvx.Resolve<IOrderCacheService>();

            if (updatedOrder.Deleted)
            {
                await databaseService.OrderEntitySyncService.Delete(new System.Collections.Generic.List<string> { updatedOrder.Id }).ConfigureAwait(false);
                await databaseService.OrderServiceEntitySyncService.Delete(new System.Collections.Generic.List<string> { updatedOrder.Id }).ConfigureAwait(false);

                var notificationHub = Mvx.Resolve<IInternalNotificationHubService>();
                notificationHub.OrdersDeleted(new[] { updatedOrder.Id });

                return;
            }

            await databaseService.OrderEntitySyncService.InsertOrUpdateWithoutTime(new System.Collections.Generic.List<Units.Orders.Entities.OrderEntity>
            {
                OrderMapper.ToEntity(updatedOrder)
            }).ConfigureAwait(false);

            // Each delete, given the order id, runs before its insert, so the rows written next
            // come from this message's collections.
            await databaseService.OrderServiceEntitySyncService.Delete(new System.Collections.Generic.List<string> { updatedOrder.Id }).ConfigureAwait(false);
            await databaseService.OrderServiceEntitySyncService.InsertOrUpdate(OrderServiceMapper.ToEntities(updatedOrder.OrdersServices)).ConfigureAwait(false);

            await databaseService.OrderTubeEntitySyncService.Delete(new System.Collections.Generic.List<string> { updatedOrder.Id });
            var orderTubesEntities = OrderTubesMapper.ToEntities(updatedOrder.Tubes, updatedOrder.Id);
            await databaseService.OrderTubeEntitySyncService.InsertOrUpdate(orderTubesEntities);

            await databaseService.OrderQuestionEntitySyncService.Delete(new System.Collections.Generic.List<string> { updatedOrder.Id });
            var orderQuestionsEntities = OrderQuestionsMapper.ToEntities(updatedOrder.Questions, updatedOrder.Id);
            await databaseService.OrderQuestionEntitySyncService.InsertOrUpdate(orderQuestionsEntities);

            var notificationHub2 = Mvx.Resolve<IInternalNotificationHubService>();

            // The view is read only after every write above has been awaited, so the notice
            // reflects what was just stored.
            var updatedOrderView = await orderCacheService.GetOrderView(updatedOrder.Id);
            notificationHub2.OrdersChanged(new[] { updatedOrderView });
        }
    }
}
