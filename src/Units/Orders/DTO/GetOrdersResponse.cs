using System.Collections.Generic;
using welbeTra.Core.Units.Orders.Models;
using Newtonsoft.Json;

namespace welbeTra.Core.Units.Orders.DTO
{
    /// <summary>
    /// Класс ответа от сервера со списком заказов.
    /// </summary>
    public class GetOrdersResponse
    {
        #region Public properties

        /// <summary>
        /// Список заказов.
        /// </summary>
        /// <value>The orders.</value>
        [JsonProperty(PropertyName = "orders")]
        public IEnumerable<Order> Orders;

        #endregion
    }
}
