/*
 * Adds recipient addresses under mail to the patients report request, typed as IEnumerable.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace welbeTra.Core.Units.Reports.DTO
{
    public class GetPatientsReportToMailData : GetPatientsReportData
    {
        [JsonProperty(PropertyName = "mail")]
        public IEnumerable<string> Emails;
    }
}
