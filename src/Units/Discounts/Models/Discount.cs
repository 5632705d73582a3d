/*
 * Holds one discount as the JSON API sends it, with each field bound to a snake_case name through
 * Newtonsoft.Json. The mapper turns it into a stored entity, and the two id lists feed the
 * separate department and service link tables.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using welbeTra.Core.Units.Discounts.Enums;

namespace welbeTra.Core.Units.Discounts.Models
{
    public class Discount
    {
        [JsonProperty(PropertyName = "id")] public string Id;

        [JsonProperty(PropertyName = "name")] public string Name;

        [JsonProperty(PropertyName = "type")] public DiscountTypeEnum Type;

        [JsonProperty(PropertyName = "value")] public double Value;

        [JsonProperty(PropertyName = "date_start")] public DateTime? DateStart;

        [JsonProperty(PropertyName = "date_end")] public DateTime? DateEnd;

        [JsonProperty(PropertyName = "is_active")] public bool IsActive;

        [JsonProperty(PropertyName = "comment")] public string Comment;

        [JsonProperty(PropertyName = "discount_services_ids")] public List<string> DiscountServicesIds;

        [JsonProperty(PropertyName = "department_ids")] public List<string> DepartmentIds;

        /// <summary>
        /// The sync uses this as its paging cursor: each next page starts from the highest value
        /// seen.
        /// </summary>
        [JsonProperty(PropertyName = "updated")] public long LastUpdated;
    }
}
