/*
 * Request body for a discount types report. It filters by department ids, a date range given as
 * long values and discount ids to include, and it also sets the output file format.
 */
using welbeTra.Core.Units.Reports.Enums;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace welbeTra.Core.Units.Reports.DTO
{
    public class GetDiscountTypesReportData
    {
        [JsonProperty(PropertyName = "department_ids")]
        public List<string> DepartmentIds;

        [JsonProperty(PropertyName = "date_start")]
        public long DateStart;

        [JsonProperty(PropertyName = "date_end")]
        public long DateEnd;

        /// <summary>
        /// This is an inclusion list, unlike the exclude_discount_ids lists in the doctor and order
        /// requests.
        /// </summary>
        [JsonProperty(PropertyName = "include_discount_ids")]
        public List<string> IncludeDiscountIds;

        [JsonProperty(PropertyName = "file_type")]
        public FileTypeEnum FileType;
    }
}
