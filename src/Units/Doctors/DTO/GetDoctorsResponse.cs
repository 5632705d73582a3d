/*
 * Receives the doctor list from the JSON "doctors" property as Doctor models.
 */
using welbeTra.Core.Units.Doctors.Models;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace welbeTra.Core.Units.Doctors.DTO
{
	public class GetDoctorsResponse
	{
		[JsonProperty(PropertyName = "doctors")]
		public IEnumerable<Doctor> Doctors;
	}
}
