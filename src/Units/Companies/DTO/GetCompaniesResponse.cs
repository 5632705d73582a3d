/*
 * Server reply holding the companies, read from the "companies" JSON key.
 */
using System.Collections.Generic;
using welbeTra.Core.Units.Companies.Models;
using Newtonsoft.Json;

namespace welbeTra.Core.Units.Companies.DTO
{
    public class GetCompaniesResponse
    {
        [JsonProperty(PropertyName = "companies")]
        public IEnumerable<Company> Companies;
    }
}
