/*
 * Request body for refunding a callout, sent as the callout id and cashbox id, and usable as an
 * IOfflineObject through Id.
 */
using welbeTra.Core.Units.OfflineData.Models;
using Newtonsoft.Json;

namespace welbeTra.Core.Units.Callouts.DTO
{
    public class RefundCalloutData : IOfflineObject
    {
        [JsonProperty(PropertyName = "id")]
        public string Id { get; set; }

        [JsonProperty(PropertyName = "cashbox_id")]
        public string CashboxId { get; set; }

        /// <summary>
        /// Leaves both ids null, for code that sets the properties afterwards.
        /// </summary>
        public RefundCalloutData() { }

        public RefundCalloutData(string calloutId, string cashboxId)
        {
            Id = calloutId;
            CashboxId = cashboxId;
        }
    }
}
