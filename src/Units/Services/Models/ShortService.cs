/*
 * Basic service record exchanged as JSON, holding code, name, default price, category, component
 * ids, active flag and the update stamp.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace welbeTra.Core.Units.Services.Models
{
    public class ShortService
    {
        [JsonProperty(PropertyName = "id")]
        public string Id;
        [JsonProperty(PropertyName = "code")]
        public string Code;
        [JsonProperty(PropertyName = "name")]
        public string Name;
        [JsonProperty(PropertyName = "remark")]
        public string Remark;
        [JsonProperty(PropertyName = "questions")]
        public bool Questions;
        [JsonProperty(PropertyName = "is_discount_allowed")]
        public bool IsDiscountAllowed;
        [JsonProperty(PropertyName = "ext_id")]
        public string ExtId;
        [JsonProperty(PropertyName = "default_price")]
        public double DefaultPrice;
        [JsonProperty(PropertyName = "category_id")]
        public string CategoryId;
        /// <summary>
        /// ServicesSyncService pages through updates by using the largest LastUpdated in each batch
        /// as the next starting point.
        /// </summary>
        [JsonProperty(PropertyName = "updated")]
        public long LastUpdated;
        /// <summary>
        /// Ids of the component rows that sync stores for this service, replacing any stored
        /// earlier.
        /// </summary>
        [JsonProperty(PropertyName = "component_ids")]
        public IEnumerable<string> ComponentIds;
        [JsonProperty(PropertyName = "is_active")]
        public bool IsActive;
        [JsonProperty(PropertyName = "plu")]
        public int Plu;
    }
}
