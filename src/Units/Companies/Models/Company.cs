/*
 * A company as sent by the server, read from snake_case JSON keys. CompanyMapper copies it field
 * by field into CompanyEntity.
 */
using Newtonsoft.Json;

namespace welbeTra.Core.Units.Companies.Models
{
    public class Company
    {
        [JsonProperty(PropertyName = "id")]
        public string Id;

        [JsonProperty(PropertyName = "name")]
        public string Name;

        [JsonProperty(PropertyName = "code")]
        public int Code;

        [JsonProperty(PropertyName = "address_law")]
        public string AddressLaw;

        [JsonProperty(PropertyName = "address_real")]
        public string AddressReal;

        [JsonProperty(PropertyName = "phone")]
        public string Phone;

        [JsonProperty(PropertyName = "email")]
        public string Email;

        [JsonProperty(PropertyName = "director")]
        public string Director;

        [JsonProperty(PropertyName = "is_active")]
        public bool IsActive;

        /// <summary>
        /// The server's "updated" stamp. The largest value in a page is where the next sync request
        /// starts.
        /// </summary>
        [JsonProperty(PropertyName = "updated")]
        public long LastUpdated;

        [JsonProperty(PropertyName = "callout_services_category_id")]
        public string CalloutServiceCategoryId;
    }
}
