using Newtonsoft.Json;

namespace welbeTra.Core.Units.Orders.DTO
{
    /// <summary>
    /// Класс входных данных для метода получения списка заказов.
    /// </summary>
    public class GetOrdersData
    {
        #region Public properties

        /// <summary>
        /// Дата-время последнего обновления.
        /// </summary>
        /// <value>The time.</value>
        [JsonProperty(PropertyName = "timestamp")]
        public long Timestamp;

        #endregion

        #region Instance initialization

        /// <summary>
        /// Инициализирует класс входных данных для метода получения списка заказов.
        /// </summary>
        /// <param name="timestamp">Дата-время последнего обновления данных.</param>
        public GetOrdersData(long timestamp)
        {
            // Sent as "timestamp". The value is passed through unchanged, with no unit conversion.
            Timestamp = timestamp;
        }

        #endregion
    }
}
