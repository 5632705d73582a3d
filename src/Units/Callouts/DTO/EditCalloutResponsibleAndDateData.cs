using System;
using Newtonsoft.Json;

namespace welbeTra.Core.Units.Callouts.DTO
{
    /// <summary>
    /// Body for a reassign request: a new responsible user and a new date in one call.
    /// </summary>
    public class EditCalloutResponsibleAndDateData
    {
        /// <summary>
        /// Callout identifier.
        /// </summary>
        [JsonProperty(PropertyName = "id")]
        public string CalloutId { get; set; }

        /// <summary>
        /// Responsible user identifier.
        /// </summary>
        [JsonProperty(PropertyName = "responsible_user_id")]
        public string ResponsibleUserId { get; set; }

        /// <summary>
        /// Scheduled time when client had callout.
        /// </summary>
        [JsonProperty(PropertyName = "scheduled_date_time")]
        public DateTime ScheduledDateTime { get; set; }
    }
}
