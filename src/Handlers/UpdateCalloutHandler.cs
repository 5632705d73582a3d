/*
 * Applies a socket message that adds, changes or deletes a callout to the local sync stores, then
 * tells the app about it. The payload is read as a SetCallout. A deleted callout has its own rows
 * and its orders' rows removed. Otherwise the callout's service and order links and its orders'
 * child rows are cleared and rebuilt from the orders not flagged deleted, and the callout row is
 * upserted last before its cached view is sent to the notification hub.
 */
using welbeTra.Core.Common.Network.Rest.Models.Server;
using welbeTra.Core.Units.Callouts.DbViews;
using welbeTra.Core.Units.Callouts.Entities;
using welbeTra.Core.Units.Callouts.Mappers;
using welbeTra.Core.Units.Callouts.Models;
using welbeTra.Core.Units.Orders.Entities;
using welbeTra.Core.Units.Orders.Mappers;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Platform;
using welbeTra.Core.Common.Abstractions;
using welbeTra.Core.Units.Callouts.Services.Abstractions;
using Newtonsoft.Json.Linq;
using welbeTra.Core.Common.Database.Abstractions;
using System.Collections.Generic;

namespace welbeTra.Core.Handlers
{
    internal class UpdateCalloutHandler : BaseSocketHandler
    {
        public override async Task HandleMessageAsync(ServerResponseData messageData)
        {
            var update = ((JToken) messageData.Data).ToObject<SetCallout>();

            // A payload with no Id is ignored, and the null-conditional also covers a payload that
            // converts to null.
            if (update?.Id != null)
            {
                var syncService = Mvx.Resolve<ISyncDataContextService>();

                if (update.Deleted)
                {
                    await syncService.CalloutEntitySyncService.Delete(new List<string> { update.Id }); //...removing callout
                    await syncService.CalloutServiceEntitySyncService.Delete(new List<string> { update.Id }); //...removing callout services
                    await syncService.CalloutOrderEntitySyncService.Delete(new List<string> { update.Id }); //...removing callout orders

                    // Orders is enumerated here without a null check, so a deleted callout must
                    // still list its orders for their rows to be removed.
                    await syncService.OrderEntitySyncService.Delete(update.Orders.Select(x => x.Id).ToList()); //...removing orders
                    await syncService.OrderServiceEntitySyncService.Delete(update.Orders.Select(x => x.Id).ToList()); //...removing order services

                    Mvx.Resolve<IInternalNotificationHubService>().CalloutDeleted(update.Id);
                }
                else
                {
                    // The orders are materialized once because the list is filtered many times
                    // below.
                    var orders = update.Orders.ToList();

                    // The links are cleared before being reinserted, so links to orders or
                    // services missing from this update do not survive.
                    await syncService.CalloutServiceEntitySyncService.Delete(new List<string> { update.Id });
                    await syncService.CalloutOrderEntitySyncService.Delete(new List<string> { update.Id });

                    // Only orders flagged deleted lose their order row, while the remaining orders
                    // are overwritten by the upsert below.
                    await syncService.OrderEntitySyncService.Delete(orders.Where(x => x.Deleted).Select(x => x.Id).ToList());
                    // Services, tubes and questions are deleted for every order and reinserted
                    // only for live ones, so with live order A and deleted order B only A's child
                    // rows remain.
                    await syncService.OrderServiceEntitySyncService.Delete(orders.Select(x => x.Id).ToList());

                    await syncService.CalloutOrderEntitySyncService.InsertOrUpdate(CalloutOrderMapper.ToEntities(orders.Where(x => !x.Deleted).Select(x => x.Id), update.Id).ToList());
                    await syncService.CalloutServiceEntitySyncService.InsertOrUpdate(CalloutServiceMapper.ToEntities(update.ServiceIds, update.Id));

                    await syncService.OrderEntitySyncService.InsertOrUpdateWithoutTime(OrderMapper.ToEntities(orders.Where(x => !x.Deleted)));
                    await syncService.OrderServiceEntitySyncService.InsertOrUpdate(orders.Where(x => !x.Deleted).SelectMany(x => OrderServiceMapper.ToEntities(x.OrdersServices)).ToList());

                    await syncService.OrderTubeEntitySyncService.Delete(orders.Select(x => x.Id).ToList());
                    await syncService.OrderTubeEntitySyncService.InsertOrUpdate(orders.Where(x => !x.Deleted).SelectMany(x => OrderTubesMapper.ToEntities(x.Tubes, x.Id)).ToList());

                    await syncService.OrderQuestionEntitySyncService.Delete(orders.Select(x => x.Id).ToList());
                    await syncService.OrderQuestionEntitySyncService.InsertOrUpdate(orders.Where(x => !x.Deleted).SelectMany(x => OrderQuestionsMapper.ToEntities(x.Questions, x.Id)).ToList());

                    // ConfigureAwait(false) lets the remaining steps resume on any thread.
                    await syncService.CalloutEntitySyncService.InsertOrUpdateWithoutTime(new List<CalloutEntity> { CalloutMapper.ToEntityFromSetCallout(update) }).ConfigureAwait(false);

					var internalNotificationHub = Mvx.Resolve<IInternalNotificationHubService>();
	                // The view is read after the upsert, so the hub receives the stored state of
	                // this update.
	                var calloutView = await Mvx.Resolve<ICalloutCacheService>().GetCallout(update.Id);

					internalNotificationHub.CalloutChanged(calloutView);
				}
            }
        }
    }
}
