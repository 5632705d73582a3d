/*
 * Wraps the private REST service for order-refund calls. Each method posts a payload to the
 * OrderRefund api type, sent as its integer value in string form, together with a command name
 * taken from OrderRefundsApiCommand. The three read methods use TryPostAsync and return a
 * TryApiResult. The two add methods use TryPostAsyncWithOffline and return a TryOfflineApiResult
 * instead.
 */
using System.Collections.Generic;
using welbeTra.Core.Common.Models;
using welbeTra.Core.Common.Network.Rest.RestApi.Abstractions;
using welbeTra.Core.Settings;
using welbeTra.Core.Units.OrderRefunds.API.Abstractions;
using welbeTra.Core.Units.OrderRefunds.DTO;
using System.Threading.Tasks;
using welbeTra.Core.Common.Network.Rest.Enums;
using MvvmCross.Platform;
using welbeTra.Core.Units.Orders.Models;
using welbeTra.Core.Units.OrderRefunds.Models;

namespace welbeTra.Core.Units.OrderRefunds.API.Services
{
    public class OrderRefundsApiService : IOrderRefundsApiService
    {
        private readonly IPrivateRestApiService _privateRestApiService;

        public OrderRefundsApiService(IPrivateRestApiService privateRestApiService)
        {
            _privateRestApiService = privateRestApiService;
        }

        /// <summary>
        /// Gets the updated orderRefunds.
        /// </summary>
        /// <param name="updatedTimestamp">Updated after given timestamp.</param>
        public Task<TryApiResult<GetOrderRefundsResponse>> GetUpdatedOrderRefunds(long updatedTimestamp)
        {
            // The timestamp is wrapped in GetUpdatedOrderRefundsData, so the request also carries
            // a "count" equal to AppSettings.DefaultPageSize, which bounds the page size the sync
            // service checks against.
            return _privateRestApiService.TryPostAsync<GetUpdatedOrderRefundsData, GetOrderRefundsResponse>(new GetUpdatedOrderRefundsData(updatedTimestamp), ((int)ApiType.OrderRefund).ToString(), OrderRefundsApiCommand.GetUpdatedOrderRefunds.Name);
        }

        public Task<TryApiResult<GetOrderRefundsResponse>> GetOrderRefunds(IEnumerable<string> ids)
        {
            // The id sequence itself is the request body, while GetOrderRefundsByOrders nests its
            // ids under "order_ids".
            return _privateRestApiService.TryPostAsync<IEnumerable<string>, GetOrderRefundsResponse>(ids, ((int)ApiType.OrderRefund).ToString(), OrderRefundsApiCommand.GetOrderRefunds.Name);
        }

        public Task<TryApiResult<GetOrderRefundsResponse>> GetOrderRefundsByOrders(IEnumerable<string> orderIds)
        {
            return _privateRestApiService.TryPostAsync<GetOrderRefundsData, GetOrderRefundsResponse>(new GetOrderRefundsData(orderIds), ((int)ApiType.OrderRefund).ToString(), OrderRefundsApiCommand.GetOrderRefundsByOrders.Name);
        }

        /// <summary>
        /// add an orderRefund
        /// </summary>
        /// <param name="orderRefund">order refund to add</param>
        public Task<TryOfflineApiResult<AddOrderRefundResponse>> AddOrderRefund(OrderRefund orderRefund)
        {
            // The refund object is posted directly as the body, not wrapped in AddOrderRefundData.
            return _privateRestApiService.TryPostAsyncWithOffline<OrderRefund,AddOrderRefundResponse>(orderRefund, ((int)ApiType.OrderRefund).ToString(), OrderRefundsApiCommand.AddOrderRefund.Name);
        }

        public Task<TryOfflineApiResult<AddOrderRefundResponse>> AddCalloutOrderRefund(CalloutOrderRefund orderRefund)
        {
            // Posts a CalloutOrderRefund, which carries cashbox_id instead of payment_id, under
            // its own command name.
            return _privateRestApiService.TryPostAsyncWithOffline<CalloutOrderRefund, AddOrderRefundResponse>(orderRefund, ((int)ApiType.OrderRefund).ToString(), OrderRefundsApiCommand.AddCalloutOrderRefund.Name);
        }
    }
}
