/*
 * Request body for GetDepartments that sends the caller's id list under ids.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace welbeTra.Core.Units.Departments.DTO
{
	public class GetDepartmentsData
	{
		public GetDepartmentsData(List<string> ids)
		{
			Ids = ids;
		}

		[JsonProperty("ids")]
		public List<string> Ids;
	}
}
