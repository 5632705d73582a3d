/*
 * Holds one service zone as read from JSON, mapping the latitude, longitude, distance and
 * description keys onto public fields.
 */
using Newtonsoft.Json;

namespace welbeTra.Core.Units.Users.Models
{
    public class ServiceZone
    {
        [JsonProperty(PropertyName = "latitude")] public double Lat;
        [JsonProperty(PropertyName = "longitude")] public double Lon;
        [JsonProperty(PropertyName = "distance")] public int Distance;
        [JsonProperty(PropertyName = "description")] public string Description;
    }
}
