/*
 * Request body for the Nurce report. It carries department ids, a date range given as long values,
 * the file format, recipient addresses and an optional payment type filter.
 */
using welbeTra.Core.Units.Payments.Models;
using welbeTra.Core.Units.Reports.Enums;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace welbeTra.Core.Units.Reports.DTO
{
    public class GetNurceReportData
    {
        [JsonProperty(PropertyName = "department_ids")]
        public List<string> DepartmentIds;

        [JsonProperty(PropertyName = "date_start")]
        public long DateStart;

        [JsonProperty(PropertyName = "date_end")]
        public long DateEnd;

        [JsonProperty(PropertyName = "file_type")]
        public FileTypeEnum FileType;

        [JsonProperty(PropertyName = "mail")]
        public List<string> Mails;

        /// <summary>
        /// Nullable, so leaving it unset sends null instead of the enum's first value.
        /// </summary>
        [JsonProperty(PropertyName = "payment_type")]
        public PaymentType? PaymentType;
    }
}
