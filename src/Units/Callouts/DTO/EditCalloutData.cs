/*
 * Has the same shape as AddCalloutData: a GetCallout under the callout key plus an Id satisfying
 * IOfflineObject.
 */
using welbeTra.Core.Units.Callouts.Models;
using welbeTra.Core.Units.OfflineData.Models;
using Newtonsoft.Json;

namespace welbeTra.Core.Units.Callouts.DTO
{
    public class EditCalloutData : IOfflineObject
    {
        [JsonProperty(PropertyName = "callout")]
        public GetCallout GetCallout;

        public string Id { get; set; }
    }
}
