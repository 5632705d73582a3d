/*
 * Applies callout changes to the remote callouts API first and mirrors them into the local
 * database only once the API reports success. On failure, every public method returns false with
 * the API's error key and leaves local data untouched. On success it returns true with an empty
 * string. Create and update share SaveDataToDb, which replaces the callout's services, order
 * links, orders and patient-address links with the values passed in, and then reload the callout
 * through the cache service so the change notification carries the stored row. Delete and refund
 * also notify the hub, but the responsible-and-date edit writes its two columns without notifying.
 */
using welbeTra.Core.Common.Extensions;
using welbeTra.Core.Common.Models;
using welbeTra.Core.Units.Addresses.Mappers;
using welbeTra.Core.Units.Callouts.API.Abstractions;
using welbeTra.Core.Units.Callouts.Entities;
using welbeTra.Core.Units.Callouts.Mappers;
using welbeTra.Core.Units.Callouts.Models;
using welbeTra.Core.Units.Callouts.Services.Abstractions;
using welbeTra.Core.Units.Orders.Mappers;
using welbeTra.Core.Units.Orders.Models;
using welbeTra.Core.Units.Orders.Services.Abstractions;
using welbeTra.Core.Units.Services.Mappers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using welbeTra.Core.Common.Database.Abstractions;
using welbeTra.Core.Common.Abstractions;
using welbeTra.Core.Units.Callouts.DbViews;
using welbeTra.Core.Units.Profile.Abstractions;
using welbeTra.Core.Units.Callouts.DTO;

namespace welbeTra.Core.Units.Callouts.Services.Implementations
{
    /// <summary>
    /// Holds no state of its own beyond the injected services and two SQL statements, so one
    /// instance can serve successive calls.
    /// </summary>
    internal class CalloutOperationService : ICalloutOperationService
    {
        private readonly ISyncDataContextService _syncDataContextService;
        private readonly IDataContextService _dataContextService;
        private readonly ICalloutsApiService _calloutsApiService;
        private readonly IOrderOperationService _orderOperationService;
        private readonly ICalloutCacheService _calloutCacheService;
        private readonly IInternalNotificationHubService _notificationHubService;
        private readonly ICalloutOrderCacheService _calloutOrderCacheService;
        private readonly IOrderCacheService _orderCacheService;
        private readonly IProfileService _profileService;

        /// <summary>
        /// Placeholders are positional, so the argument array in EditCalloutResponsibleAndDate must
        /// stay in the order responsible, date, id.
        /// </summary>
        private readonly string UpdateCalloutResponsibleAndDateQuery = @"UPDATE Callouts
                SET ResponsibleUserId = ?, SheduledDateTime = ?
              WHERE Id = ?";
        /// <summary>
        /// Takes the refunded flag first and the callout id second, matching the array built in
        /// RefundCallout.
        /// </summary>
        private readonly string SetCalloutRefundedQuery = @"UPDATE Callouts
                SET Refunded = ?
                WHERE Id = ?                
                ";

        public CalloutOperationService(
            ISyncDataContextService syncDataContextService,
            ICalloutsApiService calloutsApiService,
            IOrderOperationService orderOperationService,
            ICalloutCacheService calloutCacheService,
            IInternalNotificationHubService notificationHubService,
            ICalloutOrderCacheService calloutOrderCacheService,
            IDataContextService dataContextService,
            IOrderCacheService orderCacheService,
            IProfileService profileService)
        {
            _profileService = profileService;
            _syncDataContextService = syncDataContextService;
            _calloutsApiService = calloutsApiService;
            _orderOperationService = orderOperationService;
            _calloutCacheService = calloutCacheService;
            _notificationHubService = notificationHubService;
            _calloutOrderCacheService = calloutOrderCacheService;
            _dataContextService = dataContextService;
            _orderCacheService = orderCacheService;
        }

        /// <summary>
        /// The callout's Id is only known after the API call, so the local save and the
        /// notification both depend on the server result.
        /// </summary>
        public async Task<TryResult<string>> CreateCallout(SetCallout callout, IEnumerable<OrderCompletionPOCO> orders, Addresses.Models.AddressPOCO selectedAddress)
        {
            var result = await _calloutsApiService.AddCallout(callout);

            if (!result.OperationSucceeded)
            {
                return TryResult.Create(false, result.ErrorKey);
            }

            // Copies the server-assigned id onto the callout before saving. Without it, local
            // rows, order links and the cache lookup would use whatever Id the callout carried
            // before creation.
            callout.Id = result.Result.Id;

            await SaveDataToDb(callout, orders, selectedAddress);

            var internalHub = _notificationHubService;

            // Reads the callout back after SaveDataToDb so subscribers receive the row as it now
            // sits in the local store.
            var calloutAdded = await _calloutCacheService.GetCallout(callout.Id);

            internalHub.CalloutChanged(calloutAdded);

            return TryResult.Create(true, string.Empty);
        }

        /// <summary>
        /// Same flow as CreateCallout, except the callout already has its id, so nothing is copied
        /// from the API result.
        /// </summary>
        public async Task<TryResult<string>> UpdateCallout(SetCallout callout, IEnumerable<OrderCompletionPOCO> orders, Addresses.Models.AddressPOCO selectedAddress)
        {
            var result = await _calloutsApiService.EditCallout(callout);

            if (!result.OperationSucceeded)
            {
                return TryResult.Create(false, result.ErrorKey);
            }

            await SaveDataToDb(callout, orders, selectedAddress);

            var internalHub = _notificationHubService;

            var calloutAdded = await _calloutCacheService.GetCallout(callout.Id);

            internalHub.CalloutChanged(calloutAdded);

            return TryResult.Create(true, string.Empty);
        }

        /// <summary>
        /// Only the responsible user and scheduled time change, so this updates those two columns
        /// directly instead of rewriting the callout through SaveDataToDb.
        /// </summary>
        public async Task<TryResult<string>> EditCalloutResponsibleAndDate(string calloutId , string responsbileId , DateTime scheduledDateTime)
        {
            var result = await _calloutsApiService.EditCalloutResponsibleAndDate(calloutId, responsbileId, scheduledDateTime);

            if (!result.OperationSucceeded)
            {
                return TryResult.Create(false, result.ErrorKey);
            }

            // Unlike the other operations, no callout is reloaded and no change notification is
            // raised after this write.
            await _dataContextService.CalloutsRepository.ExecuteAsync(UpdateCalloutResponsibleAndDateQuery, new object[] { responsbileId, scheduledDateTime, calloutId });

            return TryResult.Create(true, string.Empty);

        }

        /// <summary>
        /// The refund is recorded locally only as the Refunded flag; other callout data is not
        /// rewritten.
        /// </summary>
        public async Task<TryResult<string>> RefundCallout(string id, string cashboxId)
        {
            var result = await _calloutsApiService.RefundCallout(
                        new RefundCalloutData(id, cashboxId));

            if (!result.OperationSucceeded)
            {
                return TryResult.Create(false, result.ErrorKey);
            }

            // Sets Refunded to true for the given id, then reloads the callout so the notification
            // reflects the flag.
            await _dataContextService.CalloutsRepository.ExecuteAsync(SetCalloutRefundedQuery, new object[] { true, id });

            var internalHub = _notificationHubService;
            var calloutAdded = await _calloutCacheService.GetCallout(id);

            internalHub.CalloutChanged(calloutAdded);

            return TryResult.Create(true, string.Empty);
        }

        public async Task<TryResult<string>> DeleteCallout(string id)
        {
            var result = await _calloutsApiService.DeleteCallout(id);

            if (!result.OperationSucceeded)
            {
                return TryResult.Create(false, result.ErrorKey);
            }

            // The local rows are only removed once the server confirmed the deletion. On failure
            // the error key is returned and nothing local changes. The order links are read
            // before they are deleted.
            var calloutOrders = await _calloutOrderCacheService.GetCalloutOrders(id);

            await _syncDataContextService.CalloutEntitySyncService.Delete(new List<string>() { id });

            // The link and service tables are cleared by callout id, while the orders below are
            // cleared by the order ids read from the links.
            await _syncDataContextService.CalloutOrderEntitySyncService.Delete(new List<string>() { id });

            await _syncDataContextService.CalloutServiceEntitySyncService.Delete(new List<string>() { id });

            // The same order id list is used for the orders and their order services, so both are
            // removed for every order the callout was linked to.
            await _syncDataContextService
                .OrderEntitySyncService
                .Delete(calloutOrders.Select(x => x.OrderId).ToList());

            await _syncDataContextService
                .OrderServiceEntitySyncService
                .Delete(calloutOrders.Select(x => x.OrderId).ToList());

            // Only the id is passed, since the callout row no longer exists locally to load.
            _notificationHubService.CalloutDeleted(id);

            return TryResult.Create(true, string.Empty);
        }

        /// <summary>
        /// Rebuilds the local picture of one callout from the passed data, removing previously
        /// linked orders and then re-adding the given ones. For example, a callout linked to orders
        /// A and B and saved with B and C has A and B deleted, its links replaced with B and C, and
        /// B and C saved again.
        /// </summary>
        private async Task SaveDataToDb(SetCallout callout, IEnumerable<OrderCompletionPOCO> orders, Addresses.Models.AddressPOCO selectedAddress)
        {
            // Materialised once because the orders are enumerated several times below.
            var createAndUpdatedOrders = orders.ToList();

            // A null address is skipped; the callout entity then keeps whatever address reference
            // the callout carries.
            if (selectedAddress != null)
            {
                await _syncDataContextService.AddressEntitySyncService
                            .InsertOrUpdate(
                                        new List<Addresses.Entities.AddressEntity>()
                                        {
                                            selectedAddress.PocoToEntity()
                                        });
            }

            // Existing links must be read before the link table is cleared further down, otherwise
            // the old orders could no longer be found and deleted.
            var calloutOrders = await _calloutOrderCacheService.GetCalloutOrders(callout.Id);

            if (calloutOrders != null && calloutOrders.Any())
            {
                await _syncDataContextService
                            .OrderEntitySyncService
                            .Delete(calloutOrders.Select(x => x.OrderId).ToList());

                await _syncDataContextService.OrderServiceEntitySyncService
                            .Delete(calloutOrders.Select(x => x.OrderId).ToList());
            }

            // Delete-then-insert replaces the service set wholesale, so a service id dropped from
            // ServiceIds does not linger locally.
            await _syncDataContextService.CalloutServiceEntitySyncService.Delete(new List<string>() { callout.Id });

            await _syncDataContextService.CalloutServiceEntitySyncService
                .InsertOrUpdate(callout.ServiceIds.ToEntities(callout.Id));

            var calloutEntity = callout.ToEntityFromSetCallout();

            await _syncDataContextService.CalloutEntitySyncService
                            .InsertOrUpdateWithoutTime(
                                        new List<CalloutEntity>()
                                        {
                                            calloutEntity
                                        });

            // Links are cleared and rebuilt from the passed orders, in the same replace pattern as
            // the services.
            await _syncDataContextService.CalloutOrderEntitySyncService.Delete(new List<string>() { callout.Id });

            await _syncDataContextService
                            .CalloutOrderEntitySyncService
                            .InsertOrUpdate(CalloutOrderMapper.ToEntities(createAndUpdatedOrders.Select(x => x.Id),
                                            callout.Id));

            // Clears the patient-address rows for the callout's address and every patient in the
            // passed orders; the address id is null when the callout has no address.
            await _syncDataContextService.PatientAddressEntitySyncService
                            .DeleteByAddressId(
                                        callout.Address?.Id,
                                        createAndUpdatedOrders.Select(x => x.PatientId)
                                        .ToList());

            // Builds the new patient-address rows from the same address and patients, dropping any
            // the mapper returns as null. Despite its name, this list is inserted, not removed.
            var patientAdressesToRemove = createAndUpdatedOrders.Select(x =>
                                               {
                                               return AddressMapper.ToPatientAddress(callout.Address?.Id, x.PatientId);
                                               }).Where(s => s != null).ToList();

            await _syncDataContextService
                .PatientAddressEntitySyncService
                .InsertOrUpdate(patientAdressesToRemove);

            // Orders are saved last, after their links and patient addresses are in place.
            await _orderOperationService
                .SaveCalloutOrders(createAndUpdatedOrders.ToList());
        }
    }
}
