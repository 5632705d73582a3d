/*
 * Carries the same four fields and JSON names as GetCreditReportData, but declares them itself
 * instead of inheriting them, so a change to one class is not picked up by the other.
 */
using welbeTra.Core.Units.Reports.Enums;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace welbeTra.Core.Units.Reports.DTO
{
    public class GetCreditReportToMail
    {
        [JsonProperty(PropertyName = "date_start")]
        public long DateStart;

        [JsonProperty(PropertyName = "date_end")]
        public long DateEnd;

        [JsonProperty(PropertyName = "file_type")]
        public FileTypeEnum FileType;

        [JsonProperty(PropertyName = "mail")]
        public List<string> Mails;
    }
}
