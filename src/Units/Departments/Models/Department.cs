/*
 * Department as exchanged in JSON; Newtonsoft maps each public field to a snake_case name, for
 * example LastUpdated to "updated". Type and IntegrationType are non-nullable enums, so when the
 * JSON leaves them out they keep their default value, while Location and TaxType stay null.
 */
using System.Collections.Generic;
using welbeTra.Core.Units.Departments.Enums;
using Newtonsoft.Json;

namespace welbeTra.Core.Units.Departments.Models
{
    public class Department
    {
        [JsonProperty(PropertyName = "id")]
        public string Id;

        [JsonProperty(PropertyName = "name")]
        public string Name;

        /// <summary>
        /// Ids of the cities linked to the department; this list is kept apart from
        /// DepartmentEntity and stored through DepartmentCityEntity rows.
        /// </summary>
        [JsonProperty(PropertyName = "city_ids")]
        public List<string> CityIds;

        [JsonProperty(PropertyName = "company_id")]
        public string CompanyId;

        [JsonProperty(PropertyName = "phone")]
        public string Phone;

        [JsonProperty(PropertyName = "email")]
        public string Email;

        [JsonProperty(PropertyName = "type")]
        public DepartmentTypeEnum Type;

        [JsonProperty(PropertyName = "comment")]
        public string Comment;

        [JsonProperty(PropertyName = "integration_type")]
        public IntegrationTypeEnum IntegrationType;

        [JsonProperty(PropertyName = "is_active")]
        public bool IsActive;

        [JsonProperty(PropertyName = "location")]
        public int? Location;

        [JsonProperty(PropertyName = "updated")]
        public long LastUpdated;

        /// <summary>
        /// Nullable; TaxTypeHelper.GetCurrentTaxType returns null for a null value.
        /// </summary>
        [JsonProperty(PropertyName = "tax_type")]
        public TaxTypeEnum? TaxType;

        [JsonProperty(PropertyName = "cash_pay_allowed")]
        public bool CashPayAllowed;

        [JsonProperty(PropertyName = "card_pay_allowed")]
        public bool CardPayAllowed;

        [JsonProperty(PropertyName = "bank_pay_allowed")]
        public bool BankPayAllowed;

        [JsonProperty(PropertyName = "region_id")]
        public string RegionId;
    }
}
