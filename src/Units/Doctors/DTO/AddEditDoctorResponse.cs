/*
 * Deserializes the JSON "updated" number into LastUpdated.
 */
using Newtonsoft.Json;

namespace welbeTra.Core.Units.Doctors.DTO
{
	public class AddEditDoctorResponse
    {
		[JsonProperty(PropertyName = "updated")]
		public long LastUpdated;
    }
}
