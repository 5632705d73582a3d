using Newtonsoft.Json;

namespace welbeTra.Core.Units.Orders.DTO
{
    /// <summary>
    /// Входящие данные для отчета о результате страницы заказа.
    /// </summary>
    public class GetOrderResultData
    {
        #region Public properties

        /// <summary>
        /// Идентификатор заказа.
        /// </summary>
        /// <value>The order identifier.</value>
        [JsonProperty(PropertyName = "order_id")]
        public string OrderId;

        #endregion

        #region Instance initialization

        /// <summary>
        /// Инициализирует входящие данные для отчета о результате страницы заказа.
        /// </summary>
        /// <param name="orderId">Идентификатор заказа.</param>
        public GetOrderResultData(string orderId)
        {
            // Stored under the "order_id" key, unlike GetOrderData, which uses "id".
            OrderId = orderId;
        }

        #endregion
    }
}
