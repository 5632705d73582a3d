/*
 * Request body for deleting a callout, holding only its id under JSON key id.
 */
using Newtonsoft.Json;

namespace welbeTra.Core.Units.Callouts.DTO
{
    public class DeleteCalloutData
    {
        [JsonProperty(PropertyName = "id")]
        public string Id;

        public DeleteCalloutData(string id)
        {
            Id = id;
        }
    }
}
