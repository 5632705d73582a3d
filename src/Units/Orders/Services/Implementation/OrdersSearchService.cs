/*
 * Searches order history through a remote orders API and builds display rows for the results.
 * After the search, it gathers the related payments, refunds, refund payments, patients, doctors
 * and departments from other services, and stops with an unsuccessful result as soon as any of
 * those calls fails. Only when every fetch has succeeded does it write the orders, their services,
 * refunds and payments to the local sync store. It then joins everything in memory into one
 * OrderView per order. The call-center variant reuses that result and only changes the row type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using welbeTra.Core.Common.Database.Abstractions;
using welbeTra.Core.Common.Models;
using welbeTra.Core.Units.Departments.Entities;
using welbeTra.Core.Units.Departments.Services.Abstractions;
using welbeTra.Core.Units.Doctors.Entities;
using welbeTra.Core.Units.Doctors.Services.Abstractions;
using welbeTra.Core.Units.OrderRefunds.API.Abstractions;
using welbeTra.Core.Units.OrderRefunds.DTO;
using welbeTra.Core.Units.OrderRefunds.Entities;
using welbeTra.Core.Units.OrderRefunds.Mappers;
using welbeTra.Core.Units.OrderRefunds.Models;
using welbeTra.Core.Units.Orders.API.Abstractions;
using welbeTra.Core.Units.Orders.DbViews;
using welbeTra.Core.Units.Orders.DTO;
using welbeTra.Core.Units.Orders.Entities;
using welbeTra.Core.Units.Orders.Mappers;
using welbeTra.Core.Units.Orders.Models;
using welbeTra.Core.Units.Orders.Services.Abstractions;
using welbeTra.Core.Units.Patients.Entities;
using welbeTra.Core.Units.Patients.Services.Abstractions;
using welbeTra.Core.Units.Payments.API.Abstractions;
using welbeTra.Core.Units.Payments.DTO.Payment;
using welbeTra.Core.Units.Payments.Entities;
using welbeTra.Core.Units.Payments.Mappers;

namespace welbeTra.Core.Units.Orders.Services.Implementation
{
    /// <summary>
    /// Holds no state between calls besides the injected services, so each search fetches
    /// everything again.
    /// </summary>
    internal class OrdersSearchService : IOrdersSearchService
    {
        /// <summary>
        /// Groups the local entity sync services that receive copies of the fetched data. It is
        /// written to only after all remote lookups succeed.
        /// </summary>
        private readonly ISyncDataContextService _syncDataContextService;
        private readonly IOrdersApiService _ordersApiService;
        private readonly IPaymentApiService _paymentApiService;
        private readonly IOrderRefundsApiService _orderRefundsApiService;
        private readonly IPatientFetchService _patientFetchService;
        private readonly IDoctorFetchService _doctorFetchService;
        private readonly IDepartmentsFetchService _departmentsFetchService;

        public OrdersSearchService(
            ISyncDataContextService syncDataContextService,
            IOrdersApiService ordersApiService, 
            IPaymentApiService paymentApiService,
            IOrderRefundsApiService orderRefundsApiService,
            IPatientFetchService patientFetchService,
            IDoctorFetchService doctorFetchService,
            IDepartmentsFetchService departmentsFetchService)
        {
            _syncDataContextService = syncDataContextService;
            _ordersApiService = ordersApiService;
            _paymentApiService = paymentApiService;
            _orderRefundsApiService = orderRefundsApiService;
            _patientFetchService = patientFetchService;
            _doctorFetchService = doctorFetchService;
            _departmentsFetchService = departmentsFetchService;
        }

        /// <summary>
        /// Succeeds with one view per found order, in the API's order. An empty search result gives
        /// an empty list, and no fetch except departments is made.
        /// </summary>
        public async Task<TryResult<List<OrderView>>> TrySearchInHistory(string query)
        {
            var orders = new List<OrderView>();

            var getOrdersResponse = await _ordersApiService.SearchOrders(query);
            if (!getOrdersResponse.OperationSucceeded)
                return TryResult.Unsucceed<List<OrderView>>();
            
            // Stays null when no order has a payment id, and the matching write below is then
            // skipped.
            TryApiResult<GetPaymentsResponse> paymentsCache = null;

            // Empty or null ids are dropped before the batch call. For example, three orders whose
            // PaymentIds are "p1", "", "p2" send just ["p1", "p2"].
            var paymentIds = getOrdersResponse.Result.Orders.Select(x => x.PaymentId).Where(x => !string.IsNullOrEmpty(x)).ToList();
            if (paymentIds.Any())
            {
                paymentsCache = await _paymentApiService.GetPayments(paymentIds);
                if (!paymentsCache.OperationSucceeded)
                    return TryResult.Unsucceed<List<OrderView>>();
            }

            TryApiResult<GetOrderRefundsResponse> refundsCache = null;
            TryApiResult<GetPaymentsResponse> refundsPaymentsCache = null;

            // Order ids are not filtered for emptiness, unlike the other id lists.
            var orderIds = getOrdersResponse.Result.Orders.Select(x => x.Id).ToList();
            if (orderIds.Any())
            {
                refundsCache = await _orderRefundsApiService.GetOrderRefundsByOrders(orderIds);
                if (!refundsCache.OperationSucceeded)
                    return TryResult.Unsucceed<List<OrderView>>();

                // Refunds carry their own payment ids, which are fetched in a second payment batch
                // kept apart from the order payments.
                var refundsPaymentIds = refundsCache.Result.OrderRefunds.Select(x => x.PaymentId)
                    .Where(x => !string.IsNullOrEmpty(x)).ToList();
                if (refundsPaymentIds.Any())
                {
                    refundsPaymentsCache = await _paymentApiService.GetPayments(refundsPaymentIds);
                    if (!refundsPaymentsCache.OperationSucceeded)
                        return TryResult.Unsucceed<List<OrderView>>();
                }
            }

            TryResult<List<PatientEntity>> patientCache = null;

            // A missing patient id leaves patientCache null, so the lookup in the loop yields null
            // names.
            var patientIds = getOrdersResponse.Result.Orders.Select(x => x.PatientId).Where(x => !string.IsNullOrEmpty(x)).ToList();
            if (patientIds.Any())
            {
                patientCache = await _patientFetchService.FetchPatients(patientIds);
                if (!patientCache.OperationSucceeded)
                    return TryResult.Unsucceed<List<OrderView>>();
            }

            
            var doctorIds = getOrdersResponse.Result.Orders.Select(x => x.DoctorId).Where(x => !string.IsNullOrEmpty(x)).ToList();
            TryResult<List<DoctorEntity>> doctorsCache = null;
            if (doctorIds.Any())
            {
                doctorsCache = await _doctorFetchService.FetchDoctors(doctorIds);
                if (!doctorsCache.OperationSucceeded)
                    return TryResult.Unsucceed<List<OrderView>>();
            }
            
            // Unlike the other lookups, this is called even when the list is empty or holds empty
            // ids. Its failure also aborts the search.
            var departmentsCache = await _departmentsFetchService.FetchDepartments(getOrdersResponse.Result.Orders.Select(x => x.DepartmentId).ToList());
            if (!departmentsCache.OperationSucceeded)
                return TryResult.Unsucceed<List<OrderView>>();


            // Receives the found order ids and runs before the order services are inserted.
            // Whatever it removes for these orders therefore cannot include the rows written next.
            await _syncDataContextService.OrderServiceEntitySyncService.Delete(
                getOrdersResponse.Result.Orders.Select(x => x.Id).ToList());

            await _syncDataContextService.OrderServiceEntitySyncService.InsertOrUpdate(getOrdersResponse.Result.Orders.SelectMany(x => x.OrdersServices.ToEntities()).ToList());
            // The writes happen only after every remote call above has succeeded. A failed fetch
            // therefore leaves the local store untouched.
            await _syncDataContextService.OrderEntitySyncService.InsertOrUpdate(getOrdersResponse.Result.Orders.ToEntities());
            
            if (refundsCache != null)
                await _syncDataContextService.OrderRefundEntitySyncService.InsertOrUpdate(refundsCache.Result.OrderRefunds.ToEntities());
            
            if(paymentsCache != null)
                await _syncDataContextService.PaymentEntitySyncService.InsertOrUpdate(paymentsCache.Result.Payments.ToEntities());
            
            // Refund payments go to the same payment sync service as order payments, in a separate
            // call.
            if(refundsPaymentsCache != null)
                await _syncDataContextService.PaymentEntitySyncService.InsertOrUpdate(refundsPaymentsCache.Result.Payments.ToEntities());

            foreach (var order in getOrdersResponse.Result.Orders)
            {
                // Null-conditionals cover both a skipped fetch (null cache) and an id without a
                // match. In either case the name fields of the view stay null.
                var patientEntity = patientCache?.Result?.FirstOrDefault(x => x.Id == order.PatientId);
                var doctorEntity = doctorsCache?.Result?.FirstOrDefault(x => x.Id == order.DoctorId);

                var orderView = new OrderView
                {
                    Amount = order.Amount,
                    Barcode = order.Barcode,
                    PatientId = order.PatientId,
                    DoctorId = order.DoctorId,
                    Id = order.Id,
                    CreationDateTime = order.CreationDateTime,
                    DepartmentName = departmentsCache.Result.FirstOrDefault(x => x.Id == order.DepartmentId)?.Name,
                    DoctorLastName = doctorEntity?.LastName,
                    DoctorName = doctorEntity?.Name,
                    DoctorPaternalName = doctorEntity?.PaternalName,
                    PatientLastName = patientEntity?.LastName,
                    PatientName = patientEntity?.Name,
                    PatientPaternalName = patientEntity?.PaternalName,
                    RefundType = order.RefundType,
                    Status = order.Status,
                    WebCode = order.WebCode,
                    CreatorFullName = order.CreatorFullName
                };
                
                orders.Add(orderView);
            }

            return TryResult.Create(true, orders);
        }

        /// <summary>
        /// Fails whenever the underlying search fails. Otherwise it maps each OrderView to an
        /// OrderCalloutView, keeping count and order.
        /// </summary>
        public async Task<TryResult<List<OrderCalloutView>>> TrySearchInHistoryForCallCenter(string query)
        {
            var tryOrders = await TrySearchInHistory(query);
            if (!tryOrders.OperationSucceeded)
                return TryResult.Unsucceed<List<OrderCalloutView>>();
            return TryResult.Create(true, tryOrders.Result.Select(x=>new OrderCalloutView(x)).ToList());
        }
    }
}
