using Newtonsoft.Json;

namespace welbeTra.Core.Units.Orders.DTO
{
    /// <summary>
    /// Класс входных данных для метода поиска заказа.
    /// </summary>
    public class SearchOrderData
    {
        #region Public properties

        /// <summary>
        /// Поисковая фраза.
        /// </summary>
        /// <value>
        /// The query.
        /// </value>
        [JsonProperty(PropertyName = "query")]
        public string Query { get; set; }

        #endregion

        #region Instance initialization
     
        /// <summary>
        /// Инициализирует класс входных данных для метода поиска заказа.
        /// </summary>
        /// <param name="query">Поисковая строка.</param>
        public SearchOrderData(string query)
        {
            // The query text is sent as is under "query", with no trimming or empty check.
            Query = query;
        }

        #endregion   
    }
}
