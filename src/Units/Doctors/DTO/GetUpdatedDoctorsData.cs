/*
 * Request for doctors changed after a timestamp, sent as "last_updated_after" together with a page
 * size "count".
 */
using welbeTra.Core.Settings;
using Newtonsoft.Json;

namespace welbeTra.Core.Units.Doctors.DTO
{
	public class GetUpdatedDoctorsData
	{
		[JsonProperty(PropertyName = "last_updated_after")]
		public long LastUpdatedAfter;

		/// <summary>
		/// The default is AppSettings.DefaultPageSize, the same size DoctorsSyncService uses to
		/// detect the last page.
		/// </summary>
		[JsonProperty(PropertyName = "count")]
		public int PageSize = AppSettings.DefaultPageSize;

		public GetUpdatedDoctorsData(long lastUpdatedAfter)
		{
			this.LastUpdatedAfter = lastUpdatedAfter;
		}
	}
}
