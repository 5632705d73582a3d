/*
 * Holds only the long "updated" value from the JSON reply to an edit.
 */
namespace welbeTra.Core.Units.Financial.DTO
{
    using Newtonsoft.Json;

    public class EditMoneyTransferResponse
    {
        [JsonProperty(PropertyName = "updated")]
        public long Updated { get; set; }
    }
}
