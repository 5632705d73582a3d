/*
 * Records a refund against an order by flagging each affected order service as refunded and
 * linking it to the refund's id. It then sends the refund to the remote API and saves the same
 * data through the local entity sync services. The shopping-cart path also sends and saves a
 * payment, while the callout path has no payment. Each method awaits its API calls before any
 * local write, so if an API call throws, nothing is saved locally.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using welbeTra.Core.Common.Models;
using welbeTra.Core.Units.OrderRefunds.Entities;
using welbeTra.Core.Units.OrderRefunds.Mappers;
using welbeTra.Core.Units.OrderRefunds.API.Abstractions;
using welbeTra.Core.Units.OrderRefunds.Services.Abstractions;
using welbeTra.Core.Units.Orders.Models;
using welbeTra.Core.Units.Orders.Entities;
using welbeTra.Core.Units.Orders.Mappers;
using welbeTra.Core.Units.Payments.Entities;
using welbeTra.Core.Units.Orders.Services.Abstractions;
using welbeTra.Core.Units.Payments.API.Abstractions;
using welbeTra.Core.Units.Payments.Mappers;
using welbeTra.Core.Units.Payments.Services.Abstractions;
using welbeTra.Core.Units.OrderRefunds.Models;

namespace welbeTra.Core.Units.OrderRefunds.Services.Implementation
{
	public class OrderRefundOperationService : IOrderRefundOperationService
	{
		/// <summary>
		/// The three sync services write local entities, and the two API services send DTOs to the
		/// remote side.
		/// </summary>
		readonly IOrderRefundEntitySyncService _orderRefundEntitySyncService;
		readonly IPaymentEntitySyncService _paymentEntitySyncService;
        readonly IOrderServiceEntitySyncService _orderServiceEntitySyncService;
        readonly IOrderRefundsApiService _orderRefundsApiService;
        readonly IPaymentApiService _paymentApiService;

        public OrderRefundOperationService(IOrderRefundEntitySyncService orderRefundEntitySyncService, IOrderServiceEntitySyncService orderServiceEntitySyncService, IPaymentEntitySyncService paymentEntitySyncService,IOrderRefundsApiService orderRefundsApiService, IPaymentApiService paymentApiService)
		{
			_orderRefundEntitySyncService = orderRefundEntitySyncService;
			_orderServiceEntitySyncService = orderServiceEntitySyncService;
			_paymentEntitySyncService = paymentEntitySyncService;
            _orderRefundsApiService = orderRefundsApiService;
            _paymentApiService = paymentApiService;
		}

        #region Shopping Cart

        /// <summary>
        /// Sends the payment and the refund to the API, then stores the refund, the updated order
        /// services and the payment locally. Local writes happen in that order.
        /// </summary>
        public async Task CreateOrderRefund(OrderRefundEntity orderRefund, PaymentEntity payment,List<OrderServicePOCO> orderServices)
		{
            // Changes the caller's objects in place. This must run before both mappings below, or
            // the DTOs and entities would lack the refunded flag and refund id.
            foreach (var order in orderServices)
            {
                order.IsRefunded = true;
                order.OrderRefundId = orderRefund.Id;
            }

            var addPaymentResponse = await _paymentApiService.AddPayment(PaymentsMapper.ToDto(payment));
            // The refund DTO is built by hand and points at the payment through payment.Id, not
            // through any field of the refund entity.
            var addOrderRefundResponse = await _orderRefundsApiService.AddOrderRefund(new OrderRefund()
            {
                Id = orderRefund.Id,
                Amount = orderRefund.Amount,
                CreationDate = orderRefund.CreationDate,
                CreatorId = orderRefund.CreatorId,
                OrderId = orderRefund.OrderId,
                OrderRefundServices = OrderServiceMapper.PocosToDtos(orderServices),
                PaymentId = payment.Id,
                Comment = orderRefund.Comment
            });

            await _orderRefundEntitySyncService.InsertOrUpdate(new List<OrderRefundEntity>() { orderRefund });
            await _orderServiceEntitySyncService.InsertOrUpdate(OrderServiceMapper.ToEntities(orderServices));
            await _paymentEntitySyncService.InsertOrUpdate(new List<PaymentEntity>() { payment });
		}

		#endregion

        #region Orders

        /// <summary>
        /// Same flow as the cart refund, but without a payment. The callout refund is sent as is,
        /// then converted to an entity for local storage.
        /// </summary>
        public async Task CreateCalloutOrderRefund(CalloutOrderRefund orderRefund, List<OrderServicePOCO> orderServices)
        {
            foreach (var order in orderServices)
            {
                order.IsRefunded = true;
                order.OrderRefundId = orderRefund.Id;
            }

            // Sets the services on the caller's refund object, so the API payload and the entity
            // built below both carry them.
            orderRefund.OrderRefundServices = OrderServiceMapper.PocosToDtos(orderServices);
            var addOrderRefundResponse = await _orderRefundsApiService.AddCalloutOrderRefund(orderRefund);

            await _orderRefundEntitySyncService.InsertOrUpdate(new List<OrderRefundEntity>() { OrderRefundMapper.FromCalloutOrderRefundToEntity(orderRefund) });
            await _orderServiceEntitySyncService.InsertOrUpdate(OrderServiceMapper.ToEntities(orderServices));
        }

        #endregion
    }
}
