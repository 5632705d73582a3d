using welbeTra.Core.Units.Orders.Models;
using Newtonsoft.Json;

namespace welbeTra.Core.Units.Orders.DTO
{
    /// <summary>
    /// Класс ответа от сервера с информацией о заказе.
    /// </summary>
    public class GetOrderResponse
    {
        #region Public properties

        /// <summary>
        /// Информация о заказе.
        /// </summary>
        /// <value>The order.</value>
        [JsonProperty(PropertyName = "order")]
        public Order Order;

        #endregion
    }
}
