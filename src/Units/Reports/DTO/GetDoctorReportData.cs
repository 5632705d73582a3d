/*
 * Request body for a doctor report. It carries department and date filters, discount ids and
 * service codes to exclude, an integer rounding setting, a minimum amount and the output file
 * format.
 */
using welbeTra.Core.Units.Reports.Enums;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace welbeTra.Core.Units.Reports.DTO
{
    public class GetDoctorReportData
    {
        [JsonProperty(PropertyName = "department_ids")]
        public List<string> DepartmentIds;

        [JsonProperty(PropertyName = "exclude_discount_ids")]
        public List<string> ExcludeDiscountIds;

        [JsonProperty(PropertyName = "date_start")]
        public long DateStart;

        [JsonProperty(PropertyName = "date_end")]
        public long DateEnd;

        [JsonProperty(PropertyName = "exclude_service_codes")]
        public List<string> ExcludeServiceCodes;

        /// <summary>
        /// This is an int, so it stays 0 when the JSON omits round.
        /// </summary>
        [JsonProperty(PropertyName = "round")]
        public int Round;

        /// <summary>
        /// This is a double, so it stays 0 when the JSON omits min_amount.
        /// </summary>
        [JsonProperty(PropertyName = "min_amount")]
        public double MinAmount;

        [JsonProperty(PropertyName = "file_type")]
        public FileTypeEnum FileType;
    }
}
