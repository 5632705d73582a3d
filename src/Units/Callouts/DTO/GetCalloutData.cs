/*
 * Request body for fetching one callout, whose constructor stores the id under key id.
 */
using Newtonsoft.Json;

namespace welbeTra.Core.Units.Callouts.DTO
{
    public class GetCalloutData
    {
        [JsonProperty(PropertyName = "id")]
        public string Id;

        public GetCalloutData(string calloutId)
        {
            Id = calloutId;
        }
    }
}
