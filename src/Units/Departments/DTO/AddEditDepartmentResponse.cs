/*
 * Holds id and last_updated returned by the add and edit department calls.
 */
using Newtonsoft.Json;

namespace welbeTra.Core.Units.Departments.DTO
{
	public class AddEditDepartmentResponse
	{
		[JsonProperty(PropertyName = "id")]
		public string Id;

		[JsonProperty(PropertyName = "last_updated")]
		public long LastUpdated;
	}
}
