/*
 * Maps each order operation onto one POST through the injected private REST service. Every call
 * passes a request body, the Unauthorized status code as text ("401"), the command name taken from
 * OrderApiCommand, and an empty string. SaveOrder, ProceedOrder and UpdateOrderBarcode use the
 * offline-capable variant and return TryOfflineApiResult. The other calls return TryApiResult. The
 * class holds no state beyond the injected service, so calls are independent and can be made in
 * any order.
 */
using System.Collections.Generic;
using System.Net;
using welbeTra.Core.Common.Models;
using System.Threading.Tasks;
using welbeTra.Core.Common.Network.Rest.Enums;
using welbeTra.Core.Common.Network.Rest.RestApi.Abstractions;
using welbeTra.Core.Units.Orders.API.Abstractions;
using welbeTra.Core.Units.Orders.DTO;
using welbeTra.Core.Units.Orders.Models;

namespace welbeTra.Core.Units.Orders.API.Services
{
    public class OrdersApiService : IOrdersApiService
    {
        private readonly IPrivateRestApiService _privateRestApiService;

        public OrdersApiService(IPrivateRestApiService privateRestApiService)
        {
            _privateRestApiService = privateRestApiService;
        }

        /// <summary>
        /// The timestamp is wrapped in GetUpdatedOrdersData as the body, and the reply uses the
        /// same GetOrdersResponse type as SearchOrders.
        /// </summary>
        public Task<TryApiResult<GetOrdersResponse>> GetUpdatedOrders(long updatedTimestamp) => 
            _privateRestApiService.TryPostAsync<GetUpdatedOrdersData, GetOrdersResponse>(
                new GetUpdatedOrdersData(updatedTimestamp), 
                ((int)HttpStatusCode.Unauthorized).ToString(), 
                OrderApiCommand.GetUpdatedOrders.Name, 
                string.Empty);

        /// <summary>
        /// The id sequence itself is the request body, with no wrapper object, and the reply type
        /// is GetOrderResponse rather than GetOrdersResponse.
        /// </summary>
        public Task<TryApiResult<GetOrderResponse>> GetOrders(IEnumerable<string> ids) => 
            _privateRestApiService.TryPostAsync<IEnumerable<string>, GetOrderResponse>(
                ids, 
                ((int)HttpStatusCode.Unauthorized).ToString(),
                OrderApiCommand.GetOrder.Name, 
                string.Empty);
        
        /// <summary>
        /// Goes through TryPostAsyncWithOffline, so the caller gets a TryOfflineApiResult instead
        /// of a plain TryApiResult and must handle that result shape.
        /// </summary>
        public Task<TryOfflineApiResult<AddOrderResponse>> SaveOrder(Order order) => 
            _privateRestApiService.TryPostAsyncWithOffline<Order, AddOrderResponse>(
                order, 
                ((int)HttpStatusCode.Unauthorized).ToString(),
                OrderApiCommand.SaveOrder.Name, 
                string.Empty);

        /// <summary>
        /// Sends the whole order like SaveOrder but expects an EditOrderResponse.
        /// </summary>
        public Task<TryOfflineApiResult<EditOrderResponse>> ProceedOrder(Order order) => 
            _privateRestApiService.TryPostAsyncWithOffline<Order, EditOrderResponse>(
                order, 
                ((int)HttpStatusCode.Unauthorized).ToString(),
                OrderApiCommand.ProceedOrder.Name, 
                string.Empty);

        /// <summary>
        /// The free-text query is wrapped in SearchOrderData before sending.
        /// </summary>
        public Task<TryApiResult<GetOrdersResponse>> SearchOrders(string query) => 
            _privateRestApiService.TryPostAsync<SearchOrderData, GetOrdersResponse>(
                new SearchOrderData(query),
                ((int)HttpStatusCode.Unauthorized).ToString(),
                OrderApiCommand.SearchOrders.Name,
                string.Empty);

        /// <summary>
        /// No type arguments are written here. The body type is inferred from ids, and since C#
        /// cannot infer a type argument from the return type, the matching TryPostAsync overload
        /// must be the one that fixes the reply as ResponseStatus.
        /// </summary>
        public Task<TryApiResult<ResponseStatus>> DeleteOrders(IEnumerable<string> ids) =>
            _privateRestApiService.TryPostAsync(
                ids,
                ((int)HttpStatusCode.Unauthorized).ToString(),
                OrderApiCommand.DeleteOrders.Name,
                string.Empty);
        
        /// <summary>
        /// Order id and barcode travel together in one UpdateOrderBarcodeData body. This uses the
        /// offline variant and reuses AddOrderResponse.
        /// </summary>
        public Task<TryOfflineApiResult<AddOrderResponse>> UpdateOrderBarcode(string orderId, long barcode) =>
            _privateRestApiService.TryPostAsyncWithOffline<UpdateOrderBarcodeData, AddOrderResponse>(
                new UpdateOrderBarcodeData(orderId, barcode),
                ((int)HttpStatusCode.Unauthorized).ToString(),
                OrderApiCommand.UpdateOrderBarcode.Name,
                string.Empty);
        
        /// <summary>
        /// Unlike the barcode update, this goes through the plain TryPostAsync, so it returns a
        /// TryApiResult.
        /// </summary>
        public Task<TryApiResult<AddOrderResponse>> UpdateOrderDoctor(string orderId, string doctorId) => 
            _privateRestApiService.TryPostAsync<UpdateOrderDoctorData, AddOrderResponse>(
                new UpdateOrderDoctorData(orderId, doctorId),
                ((int)HttpStatusCode.Unauthorized).ToString(),
                OrderApiCommand.UpdateOrderDoctor.Name,
                string.Empty);

        /// <summary>
        /// Department id and the list of service codes are sent together in one GetPreanalyticsData
        /// body.
        /// </summary>
        public Task<TryApiResult<GetPreanalyticsResponse>> GetPreanalytics(string departmentId, List<string> serviceCodes) => 
            _privateRestApiService.TryPostAsync<GetPreanalyticsData, GetPreanalyticsResponse>(
                new GetPreanalyticsData(departmentId, serviceCodes),
                ((int)HttpStatusCode.Unauthorized).ToString(),
                OrderApiCommand.GetPreanalytics.Name,
                string.Empty);
    }
}
