using Newtonsoft.Json;

namespace welbeTra.Core.Units.Orders.DTO
{
    /// <summary>
    /// Класс ответа от сервера об изменении заказа.
    /// </summary>
    public class EditOrderResponse
    {
        #region Public properties

        /// <summary>
        /// Дата-время обновления на сервере.
        /// </summary>
        /// <value>The time.</value>
        [JsonProperty(PropertyName = "time")]
        public long Time;

        #endregion
    }
}
