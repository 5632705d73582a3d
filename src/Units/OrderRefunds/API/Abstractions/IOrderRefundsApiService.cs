using System.Collections.Generic;
using System.Threading.Tasks;
using welbeTra.Core.Common.Models;
using welbeTra.Core.Units.OrderRefunds.DTO;
using welbeTra.Core.Units.Orders.Models;
using welbeTra.Core.Units.OrderRefunds.Models;

namespace welbeTra.Core.Units.OrderRefunds.API.Abstractions
{
	/// <summary>
	/// Order refunds api service.
	/// </summary>
	public interface IOrderRefundsApiService
    {
        /// <summary>
        /// Gets the updated orderRefunds.
        /// </summary>
        Task<TryApiResult<GetOrderRefundsResponse>> GetUpdatedOrderRefunds(long updatedTimestamp);

        /// <summary>
        /// gets the orderRefunds with the given ids
        /// </summary>
        /// <param name="ids">id of the orderRefunds to find</param>
        Task<TryApiResult<GetOrderRefundsResponse>> GetOrderRefunds(IEnumerable<string> ids);

        /// <summary>
        /// gets all the orderRefunds of the given orders
        /// </summary>
        /// <param name="orderIds">ids of the orders you want all the orderRefunds</param>
        Task<TryApiResult<GetOrderRefundsResponse>> GetOrderRefundsByOrders(IEnumerable<string> orderIds);

        /// <summary>
        /// Returns an offline-aware result, as the request may be queued instead of sent.
        /// </summary>
        Task<TryOfflineApiResult<AddOrderRefundResponse>> AddOrderRefund(OrderRefund orderRefund);

        /// <summary>
        /// Callout variant of AddOrderRefund, sent under its own command.
        /// </summary>
        Task<TryOfflineApiResult<AddOrderRefundResponse>> AddCalloutOrderRefund(CalloutOrderRefund orderRefund);
    }
}
