using Newtonsoft.Json;

namespace welbeTra.Core.Units.Orders.DTO
{
    /// <summary>
    /// Класс входных данных для метода получения информации о заказе.
    /// </summary>
    public class GetOrderData
    {
        #region Public properties

        /// <summary>
        /// Идентификатор заказа.
        /// </summary>
        /// <value>The identifier.</value>
        [JsonProperty(PropertyName = "id")]
        public string Id;

        #endregion

        #region Instance initialization

        /// <summary>
        /// Инициализирует класс входных данных для метода получения информации о заказе.
        /// </summary>
        /// <param name="id">Идентификатор заказа.</param>
        public GetOrderData(string id)
        {
            // The id is sent as "id". A null value is serialized as JSON null.
            Id = id;
        }

        #endregion
    }
}
