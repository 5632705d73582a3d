/*
 * Request body for GetUpdatedDepartments: the timestamp goes under last_updated_after, and count
 * defaults to AppSettings.DefaultPageSize unless changed before sending.
 */
using Newtonsoft.Json;
using welbeTra.Core.Settings;

namespace welbeTra.Core.Units.Departments.DTO
{
	public class GetUpdatedDepartmentsData
	{
		public GetUpdatedDepartmentsData(long lastUpdatedAfter)
		{
			LastUpdatedAfter = lastUpdatedAfter;
		}

		[JsonProperty("last_updated_after")]
		public long LastUpdatedAfter;

		[JsonProperty("count")]
		public int PageSize = AppSettings.DefaultPageSize;
	}
}
