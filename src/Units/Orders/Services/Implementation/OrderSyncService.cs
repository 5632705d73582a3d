using System.Linq;
using MvvmCross.Platform;
using System.Collections.Generic;
using welbeTra.Core.Settings;
using System.Threading.Tasks;
using welbeTra.Core.Common.Database.Abstractions;
using welbeTra.Core.Units.Orders.API.Abstractions;
using welbeTra.Core.Units.Orders.DbViews;
using welbeTra.Core.Units.Orders.Entities;
using welbeTra.Core.Units.Orders.Mappers;
using welbeTra.Core.Units.Orders.Models;
using welbeTra.Core.Common.Abstractions;
using welbeTra.Core.Units.Orders.Services.Abstractions;

namespace welbeTra.Core.Units.Orders.Services.Implementation
{
    /// <summary>
    /// Pulls orders changed on the server into the local store, one page at a time, replacing each
    /// order's child rows and then announcing the changed orders.
    /// </summary>
    internal class OrderSyncService : IOrderSyncService
    {
        /// <summary>
        /// Write side used for deletes and upserts during a sync.
        /// </summary>
        private readonly ISyncDataContextService _syncDataContextService;
        private readonly IOrdersApiService _ordersApiService;
        /// <summary>
        /// Read side used only to find the newest stored LastUpdated.
        /// </summary>
        private readonly IDataContextService _dataContextService;
        private readonly IOrderCacheService _orderCacheService;
        private readonly IInternalNotificationHubService _notificationHubService;

        /// <summary>
        /// The constructor.
        /// </summary>
        /// <param name="syncDataContextService"></param>
        /// <param name="ordersApiService"></param>
        /// <param name="dataContextService"></param>
        /// <param name="notificationHubService"></param>
        /// <param name="orderCacheService"></param>
        /// <remarks>
        /// The <paramref name="orderCacheService"/> is not marked with the <see cref="RepositoryAttribute"/> on purpose.
        /// When this instance is constructed the main orders cache repository has not yet been initialized. If we do inject 
        /// it directly, since is a multi injection registration, we would enforce the creation of all the multi registered
        /// instances.
        /// In this particular case, we can inject it as soon as it is required (lazy multi injection).
        /// Despite of the issue, why do we create all the repositories when they are not required? Because, 
        /// it seems the creation order for multi injections is reserved, meaning it is not possible for a multi injection
        /// instance to be used when another multi injection instance of the same type injects it in the constructor:
        /// multi1 Injects multi2 in constructor and viceversa. multi1<-multi2->multi1 | multi2<-multi1->multi2. If we inject
        /// it without the attribute, the creation hangs. <<<Stack Overflow>>>
        /// </remarks>
        public OrderSyncService(ISyncDataContextService syncDataContextService, IOrdersApiService ordersApiService, IDataContextService dataContextService, IInternalNotificationHubService notificationHubService, IOrderCacheService orderCacheService)
        {
            // Only stores references; nothing is resolved or queried here, which keeps the
            // construction order described above intact.
            _syncDataContextService = syncDataContextService;
            _ordersApiService = ordersApiService;
            _dataContextService = dataContextService;
            _notificationHubService = notificationHubService;
            _orderCacheService = orderCacheService;
        }

        /// <summary>
        /// Main interface method.
        /// </summary>
        /// <returns></returns>
        public async Task<bool> SyncOrders()
        {
            try
            {
                // IFNULL makes an empty Orders table yield 0, so the first sync asks the API for
                // every order changed since 0 instead of failing on a null scalar.
                var from = await _dataContextService.OrdersRepository.ExecuteScalarAsync<long>("SELECT IFNULL(MAX(LastUpdated), 0) FROM Orders");

                return await SyncRecursiveOrders(from);
            }
            catch (System.Exception e)
            {
                // Any exception ends the sync as a plain false after being handed to the exception
                // handler, so callers never see it thrown.
                Mvx.Resolve<IExceptionHandlerService>().HandleException(e);
                return false;
            }
        }

        /// <summary>
        /// Sync from the API the orders updated after the <paramref name="from"/> parameter.
        /// </summary>
        /// <param name="from"></param>
        /// <returns></returns>
        private async Task<bool> SyncRecursiveOrders(long from)
        {
            //Get the data from API
            var ordersResult = await _ordersApiService.GetUpdatedOrders(from).ConfigureAwait(false);

            // A failed page stops the whole sync with false; pages already stored stay stored, and
            // the next run resumes from their newest LastUpdated.
            if (!ordersResult.OperationSucceeded)
                return false;

            // Materialized once because the list is enumerated many times below and its Count
            // decides whether another page is fetched.
            var orders = ordersResult.Result.Orders.ToList();

            //Remove the deleted Orders from the database

            await _syncDataContextService.OrderEntitySyncService.Delete(orders.Where(x => x.Deleted).Select(x => x.Id).ToList()).ConfigureAwait(false);

            //Insert & Update the undeleted Orders into the database

            await _syncDataContextService.OrderEntitySyncService.InsertOrUpdate(
                OrderMapper.ToEntities(orders.Where(x => !x.Deleted))).ConfigureAwait(false);

            //Remove the synced Orders services from the database

            await _syncDataContextService.OrderServiceEntitySyncService.Delete(orders.Select(x => x.Id).ToList()).ConfigureAwait(false);

            //Insert & Update the undeleted Orders services into the database


            await _syncDataContextService.OrderServiceEntitySyncService.InsertOrUpdate(
                orders.Where(x => !x.Deleted).SelectMany(
                    x => OrderServiceMapper.ToEntities(x.OrdersServices)).ToList()).ConfigureAwait(false);


            //Remove the synced Orders tubes from the database

            await _syncDataContextService.OrderTubeEntitySyncService.Delete(orders.Select(x => x.Id).ToList()).ConfigureAwait(false);

            //Insert & Update the undeleted Orders tubes into the database

            await _syncDataContextService.OrderTubeEntitySyncService.InsertOrUpdate(
                orders.Where(x => !x.Deleted).SelectMany(
                    x => OrderTubesMapper.ToEntities(x.Tubes, x.Id)).ToList()).ConfigureAwait(false);

            //Remove the synced Orders questions from the database

            await _syncDataContextService.OrderQuestionEntitySyncService.Delete(orders.Select(x => x.Id).ToList()).ConfigureAwait(false);

            //Insert & Update the undeleted Orders questions into the database

            await _syncDataContextService.OrderQuestionEntitySyncService.InsertOrUpdate(
                orders.Where(x => !x.Deleted).SelectMany(
                    x => OrderQuestionsMapper.ToEntities(x.Questions, x.Id)).ToList()).ConfigureAwait(false);

            //Notify the changes
            var notificationHubService = _notificationHubService;
            // Views are read only after every table has been written, so listeners see each order
            // with its services, tubes and questions already replaced; deleted ids are included so
            // their removal is announced too.
            var views = await _orderCacheService.GetOrderViews(orders.Select(x => x.Id));
            notificationHubService.OrdersChanged(views);


            //Sync more orders
            if (orders.Count < AppSettings.DefaultPageSize)
                return true;

            // The next page starts at the newest LastUpdated in this page, so paging ends only
            // when a page returns fewer than DefaultPageSize orders; an empty full page cannot
            // occur, since Max would throw on an empty sequence.
            return await SyncRecursiveOrders(ordersResult.Result.Orders.Max(x => x.LastUpdated));
        }
    }
}
