using System.Collections.Generic;
using welbeTra.Core.Units.Orders.Models;
using Newtonsoft.Json;

namespace welbeTra.Core.Units.Orders.DTO
{
    /// <summary>
    /// Класс ответа от сервера с предаварительной информацией для выполнения заказа.
    /// </summary>
    public class GetPreanalyticsResponse
    {
        #region Public properties

        /// <summary>
        /// Список вопросов опросов.
        /// </summary>
        /// <value>The questions.</value>
        [JsonProperty(PropertyName = "questions")]
        public List<PreanalyticQuestion> Questions { get; set; }

        /// <summary>
        /// Список пробирок назначения.
        /// </summary>
        /// <value>The tubes.</value>
        [JsonProperty(PropertyName = "tubes")]
        public List<PreanalyticTube> Tubes { get; set; }

        #endregion
    }
}
