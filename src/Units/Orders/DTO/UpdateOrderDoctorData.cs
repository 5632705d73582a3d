using Newtonsoft.Json;

namespace welbeTra.Core.Units.Orders.DTO
{
    /// <summary>
    /// Класс входных данных для метода привязки врача к заказу.
    /// </summary>
    public class UpdateOrderDoctorData
    {
        #region Public properties

        /// <summary>
        /// Идентификатор заказа.
        /// </summary>
        /// <value>The order identifier.</value>
        [JsonProperty(PropertyName = "order_id")]
        public string OrderId;

        /// <summary>
        /// Идентификатор врача.
        /// </summary>
        /// <value>The doctor identifier.</value>
        [JsonProperty(PropertyName = "doctor_id")]
        public string DoctorId;

        #endregion

        #region Instance initialization

        /// <summary>
        /// Инициализирует класс входных данных для метода привязки врача к заказу.
        /// </summary>
        /// <param name="orderId">Идентификатор заказа.</param>
        /// <param name="doctorId">Идентификатор врача.</param>
        public UpdateOrderDoctorData(string orderId, string doctorId)
        {
            // Both ids are sent as given, and a null doctorId is serialized as JSON null.
            OrderId = orderId;
            DoctorId = doctorId;
        }

        #endregion
    }
}
