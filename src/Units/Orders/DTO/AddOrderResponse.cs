using Newtonsoft.Json;

namespace welbeTra.Core.Units.Orders.DTO
{
    /// <summary>
    /// Класс ответа от сервера о создании заказа.
    /// </summary>
    public class AddOrderResponse 
    {
        #region Public properties

        /// <summary>
        /// Дата обновления на сервере.
        /// </summary>
        /// <value>The time.</value>
        [JsonProperty(PropertyName = "last_updated")]
        public long Time;

        #endregion
    }
}
