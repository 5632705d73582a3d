/*
 * Request body for a credit report: a date range given as long values, the output file format and
 * recipient addresses, each bound to a snake_case JSON name.
 */
using welbeTra.Core.Units.Reports.Enums;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace welbeTra.Core.Units.Reports.DTO
{
    public class GetCreditReportData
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
