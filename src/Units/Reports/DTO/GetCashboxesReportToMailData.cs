/*
 * Extends the cashbox report request with a list of recipient addresses, serialized under the JSON
 * name mail.
 */
using welbeTra.Core.Units.Reports.Enums;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace welbeTra.Core.Units.Reports.DTO
{
    public class GetCashboxesReportToMailData : GetCashboxesReportData
    {
        [JsonProperty(PropertyName = "mail")]
        public List<string> Mails;
    }
}
