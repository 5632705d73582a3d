/*
 * Holds the long value read from the JSON "updated" field of a response.
 */
using Newtonsoft.Json;

namespace welbeTra.Core.Units.Clinics.DTO
{
    public class AddEditClinicResponse
    {
        [JsonProperty(PropertyName = "updated")]
        public long Updated;
    }
}
