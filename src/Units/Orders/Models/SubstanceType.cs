using welbeTra.Core.Common.Entities;
using welbeTra.Core.Common.Models;
using Newtonsoft.Json;

namespace welbeTra.Core.Units.Orders.Models
{
    /// <summary>
    /// Вид субстанции
    /// </summary>
    [JsonConverter(typeof(EnumDescriptionTypeConverter))]
    public enum SubstanceType
    {
        /// <summary>
        /// Венозная кровь
        /// </summary>
        [LocalizedDescription("DeoxygenatedBlood")]
        DeoxygenatedBlood,

        /// <summary>
        /// Капиллярная кровь
        /// </summary>
        [LocalizedDescription("CapillaryBlood")]
        CapillaryBlood,

        /// <summary>
        /// Материал
        /// </summary>
        [LocalizedDescription("Material")]
        Material,

        /// <summary>
        /// Соматериал
        /// </summary>
        [LocalizedDescription("Free")]
        Free
    }
}
