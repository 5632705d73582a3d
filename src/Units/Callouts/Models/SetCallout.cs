using System;
using System.Collections.Generic;
using welbeTra.Core.Units.Addresses.Models;
using welbeTra.Core.Units.Callouts.Enums;
using welbeTra.Core.Units.Orders.Models;
using Newtonsoft.Json;

namespace welbeTra.Core.Units.Callouts.Models
{
    /// <summary>
    /// Callout sent to the server for create and edit. It carries full Order objects where the
    /// received model has only ids.
    /// </summary>
    public class SetCallout
    {
        /// <summary>
        /// Callout identifier.
        /// </summary>
        [JsonProperty(PropertyName = "id")]
        public string Id { get; set; }

        /// <summary>
        /// Client related to callout identifier list.
        /// </summary>
        [JsonProperty(PropertyName = "orders")]
        public IEnumerable<Order> Orders;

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
        /// Sent under the "status" key, the same key the received model reads.
        /// </summary>
        [JsonProperty(PropertyName = "status")]
        public CalloutStatusEnum Status;

        /// <summary>
        /// Copied as an integer into the local row by ToEntityFromSetCallout.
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
        /// Nullable; a null value is serialized as null.
        /// </summary>
        [JsonProperty(PropertyName = "execution_date_time")]
        public DateTime? ExecutionDateTime;

        /// <summary>
        /// Sent in full, but only its id is kept when mapped to a database row.
        /// </summary>
        [JsonProperty(PropertyName = "address")]
        public Address Address;

        /// <summary>
        /// Services go as ids even though orders go as full objects.
        /// </summary>
        [JsonProperty(PropertyName = "service_ids")]
        public IEnumerable<string> ServiceIds;

        /// <summary>
        /// Sent as set by the caller; none of the amounts is derived in this class.
        /// </summary>
        [JsonProperty(PropertyName = "orders_total_amount")]
        public double OrdersTotalAmount;

        [JsonProperty(PropertyName = "services_total_amount")]
        public double ServicesTotalAmount;

        [JsonProperty(PropertyName = "total_amount")]
        public double TotalAmount;

        /// <summary>
        /// Copied to the local row unchanged.
        /// </summary>
        [JsonProperty(PropertyName = "updated")]
        public long Updated;

        /// <summary>
        /// Carried to the local row by ToEntityFromSetCallout.
        /// </summary>
        [JsonProperty(PropertyName = "refunded")]
        public bool Refunded;

        /// <summary>
        /// Whether collection is deleted or not.
        /// </summary>
        [JsonProperty(PropertyName = "deleted")]
        public bool Deleted;

        /// <summary>
        /// Creator full name.
        /// </summary>
        [JsonIgnore]
        public string CreatorFullName;
    }
}
