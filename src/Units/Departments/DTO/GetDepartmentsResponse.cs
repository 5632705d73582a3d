/*
 * Response of both department reads, deserializing the departments array into Department models.
 */
using System.Collections.Generic;
using welbeTra.Core.Units.Departments.Models;
using Newtonsoft.Json;

namespace welbeTra.Core.Units.Departments.DTO
{
	public class GetDepartmentsResponse
	{
		[JsonProperty("departments")]
		public IEnumerable<Department> Departments;
	}
}
