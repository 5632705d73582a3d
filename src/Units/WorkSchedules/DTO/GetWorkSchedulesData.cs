/*
 * Request body for fetching several users' schedules between From and To, written as user_ids,
 * from and to.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace welbeTra.Core.Units.WorkSchedules.DTO
{
    public class GetWorkSchedulesData
    {
        [JsonProperty(PropertyName = "user_ids")]
        public List<string> UserIds;

        [JsonProperty(PropertyName = "from")]
        public DateTime From;

        [JsonProperty(PropertyName = "to")]
        public DateTime To;

		public GetWorkSchedulesData(List<string> userIds, DateTime from, DateTime to)
		{
			// Stores the caller's list reference itself, so changes made to that list before
			// serialization appear in the request.
			UserIds = userIds;
			From = from;
			To = to;
		}
    }
}
