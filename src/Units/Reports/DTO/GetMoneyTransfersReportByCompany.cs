/*
 * Request body for a company-wide money transfers report: a date range given as long values, the
 * file format and recipient addresses under mail. The department variant derives from this class.
 */
using welbeTra.Core.Units.Reports.Enums;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace welbeTra.Core.Units.Reports.DTO
{
    public class GetMoneyTransfersReportByCompany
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
