using Newtonsoft.Json;

namespace welbeTra.Core.Units.Regions.DTO
{
    /// <summary>
    /// Server reply to add or edit: the region id and its new last_updated stamp.
    /// </summary>
    public class AddEditRegionResponse
    {
        [JsonProperty(PropertyName = "id")]
        public string Id;

        [JsonProperty(PropertyName = "last_updated")]
        public long LastUpdated;
    }
}
