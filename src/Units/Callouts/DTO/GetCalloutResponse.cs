/*
 * Reply wrapping a single GetCallout under the JSON key callout.
 */
using welbeTra.Core.Units.Callouts.Models;
using Newtonsoft.Json;

namespace welbeTra.Core.Units.Callouts.DTO
{
    public class GetCalloutResponse
    {
        [JsonProperty(PropertyName = "callout")]
        public GetCallout GetCallout;
    }
}
