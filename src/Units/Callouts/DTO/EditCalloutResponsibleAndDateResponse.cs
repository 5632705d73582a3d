/*
 * Reply holding only the updated value, here named Updated rather than Time.
 */
using Newtonsoft.Json;

namespace welbeTra.Core.Units.Callouts.DTO
{
    public class EditCalloutResponsibleAndDateResponse
    {
        [JsonProperty(PropertyName = "updated")]
        public long Updated;
    }
}
