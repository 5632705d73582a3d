using System;
using System.Collections.Generic;
using welbeTra.Core.Units.Addresses.Models;
using welbeTra.Core.Units.Callouts.Enums;
using Newtonsoft.Json;

namespace welbeTra.Core.Units.Callouts.Models
{
    /// <summary>
    /// Callout as received from the server. Orders and services arrive as id lists, unlike the
    /// outgoing model, which carries full order objects.
    /// </summary>
    public class GetCallout
    {
        /// <summary>
        /// Callout identifier.
        /// </summary>
        [JsonProperty(PropertyName = "id")]
        public string Id { get; set; }

        /// <summary>
        /// Client related to callout identifier list.
        /// </summary>
        [JsonProperty(PropertyName = "order_ids")]
        public IEnumerable<string> OrderIds;

        /// <summary>
        /// Department in which callout will be executed identifier.
        /// </summary>
        [JsonProperty(PropertyName = "department_id")]
        public string DepartmentId;

        /// <summary>
        /// Id of city where client had callout.
        /// </summary>
        [JsonProperty(PropertyName = "city_id")]
        public string CityId;

        /// <summary>
        /// Id of the user who created callout.
        /// </summary>
        [JsonProperty(PropertyName = "creator_id")]
        public string CreatorId;


        /// <summary>
        /// Responsible user identifier.
        /// </summary>
        [JsonProperty(PropertyName = "responsible_user_id")]
        public string ResponsibleUserId;

        /// <summary>
        /// Serialized under the "status" key and copied unchanged into the local row by the mapper.
        /// </summary>
        [JsonProperty(PropertyName = "status")]
        public CalloutStatusEnum Status;

        /// <summary>
        /// Copied as an integer into the database row and the list view; no unit is set here.
        /// </summary>
        [JsonProperty(PropertyName = "execution_time")]
        public int CalloutExecutionTime;

        /// <summary>
        /// Sheduled time when client had callout.
        /// </summary>
        [JsonProperty(PropertyName = "scheduled_date_time")]
        public DateTime? SheduledDateTime;


        /// <summary>
        /// Datetime when client callout was created.
        /// </summary>
        [JsonProperty(PropertyName = "creation_date_time")]
        public DateTime? CreationDateTime;

        /// <summary>
        /// Nullable, so an absent or null value from the server stays null instead of becoming the
        /// minimum date.
        /// </summary>
        [JsonProperty(PropertyName = "execution_date_time")]
        public DateTime? ExecutionDateTime;

        /// <summary>
        /// Only the address id is kept when this is turned into a database row; the rest of the
        /// address is dropped.
        /// </summary>
        [JsonProperty(PropertyName = "address")]
        public Address Address;

        /// <summary>
        /// Stored separately as CalloutServices rows, not as part of the callout row.
        /// </summary>
        [JsonProperty(PropertyName = "service_ids")]
        public IEnumerable<string> ServiceIds;

        /// <summary>
        /// The three amounts are taken from the server as given; nothing here recomputes
        /// TotalAmount from the other two.
        /// </summary>
        [JsonProperty(PropertyName = "orders_total_amount")]
        public double OrdersTotalAmount;

        [JsonProperty(PropertyName = "services_total_amount")]
        public double ServicesTotalAmount;

        [JsonProperty(PropertyName = "total_amount")]
        public double TotalAmount;

        /// <summary>
        /// Server update stamp; the mapper stores it on the row unchanged.
        /// </summary>
        [JsonProperty(PropertyName = "updated")]
        public long Updated;

        /// <summary>
        /// Copied to the local row so the refunded state survives without a new request.
        /// </summary>
        [JsonProperty(PropertyName = "refunded")]
        public bool Refunded;

        /// <summary>
        /// Whether collection is deleted or not.
        /// </summary>
        [JsonProperty(PropertyName = "deleted")]
        public bool Deleted { get; set; }

        /// <summary>
        /// Creator full name.
        /// </summary>
        [JsonProperty(PropertyName = "creator_full_name")]
        public string CreatorFullName { get; set; }
    }
}
