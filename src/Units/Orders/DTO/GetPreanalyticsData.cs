using System.Collections.Generic;
using Newtonsoft.Json;

namespace welbeTra.Core.Units.Orders.DTO
{
    /// <summary>
    /// Класс входных данных для метода получения предварительна информации о пробирках и опросах для выполнения заказа.
    /// </summary>
    public class GetPreanalyticsData 
    {
        #region Public properties
        /// <summary>
        /// Идентификатор лаборатории.
        /// </summary>
        /// <value>The department identifier.</value>
        [JsonProperty(PropertyName = "department_id")]
        public string DepartmentId { get; set; }

        /// <summary>
        /// Список кодов услуг.
        /// </summary>
        /// <value>The service codes.</value>
        [JsonProperty(PropertyName = "service_codes")]
        public List<string> ServiceCodes { get; set; }
        #endregion

        #region Instance initialization
        /// <summary>
        /// Конструктор класса.
        /// </summary>
        /// <param name="departmentId">Идентификатор лаборатории.</param> 
        /// <param name="serviceCodes">Список кодов услуг.</param> 
        public GetPreanalyticsData(string departmentId, List<string> serviceCodes)
        {
            // The list reference is stored as given, not copied. Changes the caller makes before
            // serialization appear in the request, and a null list is serialized as null.
            DepartmentId = departmentId;
            ServiceCodes = serviceCodes;
        }
        #endregion
    }
}
