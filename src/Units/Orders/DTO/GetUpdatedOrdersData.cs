using welbeTra.Core.Settings;
using Newtonsoft.Json;

namespace welbeTra.Core.Units.Orders.DTO
{
    /// <summary>
    /// Класс входных данных для метода получения списка обновленных заказов.
    /// </summary>
    public class GetUpdatedOrdersData
    {
        #region Public properties

        /// <summary>
        /// Дата-время последнего обновления.
        /// </summary>
        /// <value>The time.</value>
        [JsonProperty(PropertyName = "last_updated_after")]
        public long Timestamp;

        /// <summary>
        /// Кол-во ИД для выборки.
        /// </summary>
        /// <value>The size of the page.</value>
        [JsonProperty(PropertyName = "count")]
        public int PageSize = AppSettings.DefaultPageSize;

        #endregion

        #region Instance initialization

        /// <summary>
        /// Инициализирует класс входных данных для метода получения списка заказов.
        /// </summary>
        /// <param name="timestamp">Дата-время последнего обновления данных.</param>
        public GetUpdatedOrdersData(long timestamp)
        {
            // Only the timestamp is set here. PageSize keeps its field initializer,
            // AppSettings.DefaultPageSize, unless it is changed after construction.
            Timestamp = timestamp;
        }

        #endregion
    }
}
