using welbeTra.Core.Units.OfflineData.Models;
using Newtonsoft.Json;

namespace welbeTra.Core.Units.Orders.DTO
{
    /// <summary>
    /// Класс входных данных для метода привязки штрих-кода к заказу.
    /// </summary>
    public class UpdateOrderBarcodeData : IOfflineObject
    {
        #region Public properties

        /// <summary>
        /// Идентификатор заказа.
        /// </summary>
        /// <value>The order identifier.</value>
        [JsonProperty(PropertyName = "order_id")]
        public string Id { get; set; }

        /// <summary>
        /// Штрих-код.
        /// </summary>
        /// <value>The barcode.</value>
        [JsonProperty(PropertyName = "barcode")]
        public long Barcode;

        #endregion

        #region Instance initialization

        /// <summary>
        /// Инициализирует класс входных данных для метода привязки штрих-кода к заказу.
        /// </summary>
        /// <param name="orderId">Идентификатор заказа.</param>
        /// <param name="barcode">Штрих-код.</param>
        public UpdateOrderBarcodeData(string orderId, long barcode)
        {
            // Id is serialized as "order_id". The property is named Id because the class is an
            // IOfflineObject.
            Id = orderId;
            // The barcode is a long, matching OrderEntity.Barcode.
            Barcode = barcode;
        }
        #endregion
    }
}
