/*
 * Carries out order actions by first calling the remote orders or payments API and then rewriting
 * the order's rows in the local sync store. Save, proceed and repeat stamp missing Ids onto the
 * incoming services, tubes and questions. For the order's services, tubes and questions they
 * delete the rows for the order Id and insert the new ones, and they write the order row itself.
 * After the local writes, most methods read the order view back from the order cache and raise
 * OrdersChanged, so the view is read only once the rows are rewritten. SaveCalloutOrders writes
 * only locally in bulk and raises no notification.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using welbeTra.Core.Common.Abstractions;
using welbeTra.Core.Common.Database.Abstractions;
using welbeTra.Core.Common.Models;
using welbeTra.Core.Common.Network.Rest.Enums;
using welbeTra.Core.Units.Duties.Services.Abstractions;
using welbeTra.Core.Units.Orders.API.Abstractions;
using welbeTra.Core.Units.Orders.DbViews;
using welbeTra.Core.Units.Orders.DTO;
using welbeTra.Core.Units.Orders.Entities;
using welbeTra.Core.Units.Orders.Mappers;
using welbeTra.Core.Units.Orders.Models;
using welbeTra.Core.Units.Orders.Services.Abstractions;
using welbeTra.Core.Units.Payments.API.Abstractions;
using welbeTra.Core.Units.Payments.DTO.Payment;
using welbeTra.Core.Units.Payments.Entities;
using welbeTra.Core.Units.Payments.Mappers;
using welbeTra.Core.Units.Profile.Abstractions;

namespace welbeTra.Core.Units.Orders.Services.Implementation
{
    internal class OrderOperationService : IOrderOperationService
    {
        private readonly ISyncDataContextService _syncDataContextService;
        private readonly IInternalNotificationHubService _internalNotificationHubService;
        /// <summary>
        /// Read-side cache: used to fetch the OrderView sent with change notifications, and in
        /// Refund to load the order entity.
        /// </summary>
        private readonly IOrderCacheService _orderCacheService;
        /// <summary>
        /// Used only by ProceedOrder to make sure a duty exists before a payment is recorded.
        /// </summary>
        private readonly IDutyOperationService _dutyOperationService;
        /// <summary>
        /// Used only by Refund to load an order's services and count which are refunded.
        /// </summary>
        private readonly IOrderServiceCacheService _orderServiceCacheService;
        private readonly IOrdersApiService _ordersApiService;
        /// <summary>
        /// Used only by ProceedOrder to send the payment before the order itself is proceeded.
        /// </summary>
        private readonly IPaymentApiService _paymentApiService;
        /// <summary>
        /// Used only by SaveOrder to build the creator's full name from the current profile.
        /// </summary>
        private readonly IProfileService _profileService;

        public OrderOperationService(
            IInternalNotificationHubService internalNotificationHubService,
            IOrderCacheService orderCacheService,
            IDutyOperationService dutyOperationService,
            IOrderServiceCacheService orderServiceCacheService,
            IOrdersApiService ordersApiService, ISyncDataContextService syncDataContextService, IPaymentApiService paymentApiService, IProfileService profileService)
        {
            _internalNotificationHubService = internalNotificationHubService;
            _orderCacheService = orderCacheService;
            _dutyOperationService = dutyOperationService;
            _orderServiceCacheService = orderServiceCacheService;
            _ordersApiService = ordersApiService;
            _syncDataContextService = syncDataContextService;
            _paymentApiService = paymentApiService;
            _profileService = profileService;
        }

        /// <summary>
        /// Sends the order to the server as a save, then replaces the order's local services, tubes
        /// and questions and writes the order row. The server's reply is not read, so the local
        /// rows are rewritten whatever it answers. orderServices must not be null, since foreach
        /// over null throws; tubes and questions may be null when Ids are stamped.
        /// </summary>
        public async Task SaveOrder(OrderEntity order, List<OrderServicePOCO> orderServices, List<PreanalyticTube> preanalyticsTubes,
            List<PreanalyticQuestion> preanalyticsQuestions)
        {
            foreach (var orderService in orderServices)
            {
                // Existing Ids are kept and only null or empty ones get a new Guid, so saving the
                // same order twice updates the same service rows. Setting OrderId ties each
                // service to this order before mapping.
                if (string.IsNullOrEmpty(orderService.Id)) orderService.Id = Guid.NewGuid().ToString();
                orderService.OrderId = order.Id;
            }
            // Tubes and questions only get Ids; their order link is passed to the mappers below as
            // order.Id instead.
            if (preanalyticsTubes!=null) foreach (var preanalyticsTube in preanalyticsTubes)
            {
                if (string.IsNullOrEmpty(preanalyticsTube.Id)) preanalyticsTube.Id = Guid.NewGuid().ToString();
            }
            if(preanalyticsQuestions!=null) foreach (var preanalyticsQuestion in preanalyticsQuestions)
            {
                if (string.IsNullOrEmpty(preanalyticsQuestion.Id)) preanalyticsQuestion.Id = Guid.NewGuid().ToString();
            }
            await _ordersApiService.SaveOrder(new Units.Orders.Models.Order
            {
                Amount = order.Amount,
                Barcode = order.Barcode,
                Comment = order.Comment,
                CreationDateTime = order.CreationDateTime,
                CreatorId = order.CreatorId,
                DepartmentId = order.DepartmentId,
                DiscountAmount = order.DiscountAmount,
                DiscountId = order.DiscountId,
                DiscountNumber = order.DiscountNumber,
                DoctorId = order.DoctorId,
                ExecutionDateTime = order.ExecutionDateTime,
                Id = order.Id,
                LastUpdated = order.LastUpdated,
                OrdersServices = OrderServiceMapper.PocosToDtos(orderServices),
                OrderType = order.OrderType,
                PatientId = order.PatientId,
                PaymentId = order.PaymentId,
                Price = order.Price,
                RefundType = order.RefundType,
                ResponsibleUserId = order.ResponsibleUserId,
                Status = order.Status,
                WebCode = order.WebCode,
                WorkingDays = order.WorkingDays,
                CreatorFullName = string.Format("{0} {1} {2}", _profileService.Profile.LastName, _profileService.Profile.Name, _profileService.Profile.PaternalName),
                Tubes = preanalyticsTubes,
                Questions = preanalyticsQuestions
            });

            // Removes every local service row for this order before inserting the current list, so
            // services dropped from the order since the last save do not linger locally.
            await _syncDataContextService.OrderServiceEntitySyncService.Delete(new List<string> { order.Id });

            var entities = OrderServiceMapper.ToEntities(orderServices);

            await _syncDataContextService.OrderServiceEntitySyncService.InsertOrUpdate(entities);

            await _syncDataContextService.OrderEntitySyncService.InsertOrUpdateWithoutTime(new List<OrderEntity> { order });

            // Tubes and questions follow the same delete-by-order-Id then insert pattern as
            // services.
            await _syncDataContextService.OrderTubeEntitySyncService.Delete(new List<string> { order.Id });
            var preanalyticsTubesEntities = OrderTubesMapper.ToEntities(preanalyticsTubes, order.Id);
                await _syncDataContextService.OrderTubeEntitySyncService.InsertOrUpdate(preanalyticsTubesEntities);

            await _syncDataContextService.OrderQuestionEntitySyncService.Delete(new List<string> { order.Id });
            var preanalyticsQuestionsEntities = OrderQuestionsMapper.ToEntities(preanalyticsQuestions, order.Id);
            await _syncDataContextService.OrderQuestionEntitySyncService.InsertOrUpdate(preanalyticsQuestionsEntities);

            var ch = _internalNotificationHubService;
            // The view is fetched only after all local writes above, then sent to subscribers as a
            // one-element array.
            var orderView = await _orderCacheService.GetOrderView(order.Id);
            ch.OrdersChanged(new[] { orderView });
        }

        /// <summary>
        /// Proceeds an order together with its payment. It fills in the payment, makes sure a duty
        /// is open, sends the payment, sends the order, and then writes the order, services,
        /// payment, tubes and questions locally. The local writes run whether or not the server
        /// accepted the order.
        /// </summary>
        public async Task ProceedOrder(OrderEntity order, List<OrderServicePOCO> orderServices,
            List<PreanalyticTube> preanalyticsTubes,
            List<PreanalyticQuestion> preanalyticsQuestions, PaymentEntity payment)
        {
            // The payment is stamped from the order: current UTC time, ArticleId set to the order
            // Id, a comment carrying the barcode, and the order's responsible user and department.
            payment.CreationDate = Helpers.DateConvertor.GetCurrentTimeInUtc;
            payment.ArticleId = order.Id;
            payment.Comment = string.Format("Paymemnt for order barcode:{0}", order.Barcode);
            payment.UserId = order.ResponsibleUserId;
            payment.DepartmentId = order.DepartmentId;

            foreach (var orderService in orderServices)
            {
                if (string.IsNullOrEmpty(orderService.Id)) orderService.Id = Guid.NewGuid().ToString();
                orderService.OrderId = order.Id;
            }
            if (preanalyticsTubes != null) foreach (var preanalyticsTube in preanalyticsTubes)
            {
                if (string.IsNullOrEmpty(preanalyticsTube.Id)) preanalyticsTube.Id = Guid.NewGuid().ToString();
            }
            if(preanalyticsQuestions!=null) foreach (var preanalyticsQuestion in preanalyticsQuestions)
            {
                if (string.IsNullOrEmpty(preanalyticsQuestion.Id)) preanalyticsQuestion.Id = Guid.NewGuid().ToString();
            }

            // A duty must exist for the order's department and responsible user before the payment
            // is sent; if none exists, one is opened.
            await _dutyOperationService.OpenDutyIfNotExist(order.DepartmentId, order.ResponsibleUserId);

            // The payment goes to the server before the order is proceeded.
            var paymentResponse = await _paymentApiService.AddPayment(PaymentsMapper.ToDto(payment));

            var response = await _ordersApiService.ProceedOrder(new Units.Orders.Models.Order
            {
                Amount = order.Amount,
                Barcode = order.Barcode,
                Comment = order.Comment,
                CreationDateTime = order.CreationDateTime,
                CreatorId = order.CreatorId,
                DepartmentId = order.DepartmentId,
                DiscountAmount = order.DiscountAmount,
                DiscountId = order.DiscountId,
                DiscountNumber = order.DiscountNumber,
                DoctorId = order.DoctorId,
                ExecutionDateTime = order.ExecutionDateTime,
                Id = order.Id,
                OrdersServices = OrderServiceMapper.PocosToDtos(orderServices),
                OrderType = order.OrderType,
                PatientId = order.PatientId,
                PaymentId = order.PaymentId,
                Price = order.Price,
                RefundType = order.RefundType,
                ResponsibleUserId = order.ResponsibleUserId,
                Status = order.Status,
                WebCode = order.WebCode,
                WorkingDays = order.WorkingDays,
                Tubes = preanalyticsTubes,
                Questions = preanalyticsQuestions
            });

            // Only a server error with the key invalid_barcode changes anything here: the order is
            // marked BarcodeFix and is still stored locally in that state. Any other failure
            // leaves the status as passed in.
            if (!response.OperationSucceeded)
            {
                if (response.ApiResult == ApiResult.ServerError)
                {
                    if (response.ErrorKey == "invalid_barcode") order.Status = OrderStatuses.BarcodeFix;
                }
            }

            // Same delete-then-insert as SaveOrder so the local services match exactly what was
            // just sent.
            await _syncDataContextService.OrderServiceEntitySyncService.Delete(new List<string> { order.Id });

            var entities = OrderServiceMapper.ToEntities(orderServices);

            await _syncDataContextService.OrderServiceEntitySyncService.InsertOrUpdate(entities);

            await _syncDataContextService.OrderEntitySyncService.InsertOrUpdateWithoutTime(new List<OrderEntity> { order });

            // The payment filled in above is stored locally after the order row.
            await _syncDataContextService.PaymentEntitySyncService.InsertOrUpdate(new List<PaymentEntity> { payment });

            await _syncDataContextService.OrderTubeEntitySyncService.Delete(new List<string> { order.Id });
            var preanalyticsTubesEntities = OrderTubesMapper.ToEntities(preanalyticsTubes, order.Id);
            await _syncDataContextService.OrderTubeEntitySyncService.InsertOrUpdate(preanalyticsTubesEntities);

            await _syncDataContextService.OrderQuestionEntitySyncService.Delete(new List<string> { order.Id });
            var preanalyticsQuestionsEntities = OrderQuestionsMapper.ToEntities(preanalyticsQuestions, order.Id);
            await _syncDataContextService.OrderQuestionEntitySyncService.InsertOrUpdate(preanalyticsQuestionsEntities);

            var ch = _internalNotificationHubService;
            var orderView = await _orderCacheService.GetOrderView(order.Id);
            ch.OrdersChanged(new[] { orderView });
        }

        

        /// <summary>
        /// Proceeds a copy of an order. Unlike save and proceed, every service gets a fresh Id even
        /// if it already had one, so the services are treated as new rows rather than updates of
        /// the source order's rows. No payment or duty step is involved.
        /// </summary>
        public async Task RepeatOrder(OrderEntity orderEntity, List<OrderServicePOCO> orderServices,
        List<PreanalyticTube> preanalyticsTubes,
        List<PreanalyticQuestion> preanalyticsQuestions)
        {
            foreach (var orderService in orderServices)
            {
                // Overwrites any existing Id unconditionally and re-points each service at the
                // order being repeated.
                orderService.Id = Guid.NewGuid().ToString();
                orderService.OrderId = orderEntity.Id;
            }
            if (preanalyticsTubes != null) foreach (var preanalyticsTube in preanalyticsTubes)
            {
                if (string.IsNullOrEmpty(preanalyticsTube.Id)) preanalyticsTube.Id = Guid.NewGuid().ToString();
            }
            if (preanalyticsQuestions != null) foreach (var preanalyticsQuestion in preanalyticsQuestions)
            {
                if (string.IsNullOrEmpty(preanalyticsQuestion.Id)) preanalyticsQuestion.Id = Guid.NewGuid().ToString();
            }

            var response = await _ordersApiService.ProceedOrder(new Units.Orders.Models.Order
            {
                Id = orderEntity.Id,
                Amount = orderEntity.Amount,
                Barcode = orderEntity.Barcode,
                Comment = orderEntity.Comment,
                CreationDateTime = orderEntity.CreationDateTime,
                CreatorId = orderEntity.CreatorId,
                DepartmentId = orderEntity.DepartmentId,
                DiscountAmount = orderEntity.DiscountAmount,
                DiscountId = orderEntity.DiscountId,
                DiscountNumber = orderEntity.DiscountNumber,
                DoctorId = orderEntity.DoctorId,
                ExecutionDateTime = orderEntity.ExecutionDateTime,
                OrdersServices = OrderServiceMapper.PocosToDtos(orderServices),
                OrderType = orderEntity.OrderType,
                PatientId = orderEntity.PatientId,
                PaymentId = orderEntity.PaymentId,
                Price = orderEntity.Price,
                RefundType = orderEntity.RefundType,
                ResponsibleUserId = orderEntity.ResponsibleUserId,
                Status = orderEntity.Status,
                WebCode = orderEntity.WebCode,
                WorkingDays = orderEntity.WorkingDays,
                Tubes = preanalyticsTubes,
                Questions = preanalyticsQuestions
            });

            // Same barcode handling as ProceedOrder: the status becomes BarcodeFix only for a
            // server error with the key invalid_barcode.
            if (!response.OperationSucceeded)
            {
                if (response.ApiResult == ApiResult.ServerError)
                {
                    if (response.ErrorKey == "invalid_barcode") orderEntity.Status = OrderStatuses.BarcodeFix;
                }
            }
            // Service rows for this order are not deleted first here; they are written under the
            // fresh Ids assigned above. Tubes and questions are still cleared and reinserted.
            var entities = OrderServiceMapper.ToEntities(orderServices);

            await _syncDataContextService.OrderServiceEntitySyncService.InsertOrUpdate(entities);

            await _syncDataContextService.OrderEntitySyncService.InsertOrUpdateWithoutTime(new List<OrderEntity> { orderEntity });

            await _syncDataContextService.OrderTubeEntitySyncService.Delete(new List<string> { orderEntity.Id });
            var preanalyticsTubesEntities = OrderTubesMapper.ToEntities(preanalyticsTubes, orderEntity.Id);
            await _syncDataContextService.OrderTubeEntitySyncService.InsertOrUpdate(preanalyticsTubesEntities);

            await _syncDataContextService.OrderQuestionEntitySyncService.Delete(new List<string> { orderEntity.Id });
            var preanalyticsQuestionsEntities = OrderQuestionsMapper.ToEntities(preanalyticsQuestions, orderEntity.Id);
            await _syncDataContextService.OrderQuestionEntitySyncService.InsertOrUpdate(preanalyticsQuestionsEntities);

            var ch = _internalNotificationHubService;
            var orderView = await _orderCacheService.GetOrderView(orderEntity.Id);
            ch.OrdersChanged(new[] { orderView });
        }

        /// <summary>
        /// Deletes the order on the server, then removes its services, order row, tubes and
        /// questions locally, and finally announces the deletion by Id. No order view is fetched
        /// because the rows are already gone.
        /// </summary>
        public async Task DeleteOrder(string orderId)
        {
            await _ordersApiService.DeleteOrders(new[] { orderId });
            await _syncDataContextService.OrderServiceEntitySyncService.Delete(new List<string> { orderId });
            await _syncDataContextService.OrderEntitySyncService.Delete(new List<string> { orderId });
            await _syncDataContextService.OrderTubeEntitySyncService.Delete(new List<string> { orderId });
            await _syncDataContextService.OrderQuestionEntitySyncService.Delete(new List<string> { orderId });
            _internalNotificationHubService.OrdersDeleted(new List<string> { orderId });
        }

        /// <summary>
        /// Recomputes an order's refund type from its services' IsRefunded flags. No server call is
        /// made; only the local order row and a change notification are produced.
        /// </summary>
        public async Task Refund(string orderId)
        {
            var orderEntity = await _orderCacheService.GetOrder(orderId);
            var orderServices = (await _orderServiceCacheService.GetAllOrderServices(orderId)).ToList();
            
            // With 3 services, 3 refunded gives Full, 1 refunded gives Partial, and 0 refunded
            // skips the whole block, so nothing is written and no notification is raised.
            var count = orderServices.Count(x => x.IsRefunded);
            if (count > 0)
            {
                if (count == orderServices.Count) orderEntity.RefundType = OrderRefundType.Full;
                if (count < orderServices.Count) orderEntity.RefundType = OrderRefundType.Partial;

                // Stored with InsertOrUpdate, not the WithoutTime variant used by the other
                // methods.
                await _syncDataContextService.OrderEntitySyncService.InsertOrUpdate(new List<OrderEntity> { orderEntity });
                var ch = _internalNotificationHubService;

                var list = new List<OrderView> ();
                var orderView = await _orderCacheService.GetOrderView(orderId);
                list.Add(orderView);
                ch.OrdersChanged(list);
            }
        }

        /// <summary>
        /// Resends an order's barcode to the server. The status is first set to ProceededOrder and
        /// reverted to BarcodeFix only when the server again reports invalid_barcode. Any other
        /// failure leaves it as ProceededOrder, and the order is stored locally in either case.
        /// </summary>
        public async Task FixOrderBarcode(OrderEntity order)
        {
            order.Status = OrderStatuses.ProceededOrder;
            var response = await _ordersApiService.UpdateOrderBarcode(order.Id, order.Barcode);

            if (!response.OperationSucceeded)
            {
                if (response.ApiResult == ApiResult.ServerError)
                {
                    if (response.ErrorKey == "invalid_barcode") order.Status = OrderStatuses.BarcodeFix;
                }
            }

            await _syncDataContextService.OrderEntitySyncService.InsertOrUpdateWithoutTime(new List<OrderEntity> { order });
            var ch = _internalNotificationHubService;
            var orderView = await _orderCacheService.GetOrderView(order.Id);

            ch.OrdersChanged(new[] { orderView });
        }

        /// <summary>
        /// Sends the new doctor Id to the server, then stores the order locally and notifies. The
        /// response is not inspected, so the local row changes even if the server call failed.
        /// </summary>
        public async Task ChangeOrderDoctor(OrderEntity order)
        {
            var response = await _ordersApiService.UpdateOrderDoctor(order.Id, order.DoctorId);

            await _syncDataContextService.OrderEntitySyncService.InsertOrUpdateWithoutTime(new List<OrderEntity> { order });
            var ch = _internalNotificationHubService;

            var orderView = await _orderCacheService.GetOrderView(order.Id);
            ch.OrdersChanged(new[] { orderView });
        }

        /// <summary>
        /// Replaces the local order, service, tube and question rows for a batch of callout orders
        /// without any server call or change notification. Each table is cleared for all the
        /// batch's order Ids before the new rows for the whole batch are inserted.
        /// </summary>
        public async Task SaveCalloutOrders(List<OrderCompletionPOCO> orders)
        {
            await _syncDataContextService.OrderEntitySyncService.Delete(orders.Select(x => x.Id).ToList());
            // Each completion object is mapped to an order entity on its own; the services come
            // from each order's OrderServiceItemsSource, flattened into one list.
            await _syncDataContextService.OrderEntitySyncService.InsertOrUpdateWithoutTime(orders.Select(x => OrderMapper.CompletionPocoToEntity(x)).ToList());

            await _syncDataContextService.OrderServiceEntitySyncService.Delete(orders.Select(x => x.Id).ToList());
            await _syncDataContextService.OrderServiceEntitySyncService.InsertOrUpdate(OrderServiceMapper.ToEntities(orders.SelectMany(x => x.OrderServiceItemsSource)));

            await _syncDataContextService.OrderTubeEntitySyncService.Delete(orders.Select(x => x.Id).ToList());
            // Tubes and questions are mapped per order with that order's own Id, then flattened,
            // so each row stays linked to its source order. Questions come from GetQuestions()
            // rather than a property.
            var tubes = orders.SelectMany(x => OrderTubesMapper.ToEntities(x.PreanalyticsTubesItemsSource, x.Id)).ToList();
            await _syncDataContextService.OrderTubeEntitySyncService.InsertOrUpdate(tubes);

            await _syncDataContextService.OrderQuestionEntitySyncService.Delete(orders.Select(x => x.Id).ToList());
            var questions = orders.SelectMany(x => OrderQuestionsMapper.ToEntities(x.GetQuestions(), x.Id)).ToList();
            await _syncDataContextService.OrderQuestionEntitySyncService.InsertOrUpdate(questions);
        }
    }
}
