/*
 * Request body for a services report: department ids, a date range given as long values and the
 * output file format, with no mail field in this base class.
 */
using welbeTra.Core.Units.Reports.Enums;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace welbeTra.Core.Units.Reports.DTO
{
    public class GetServicesReportData
    {
        [JsonProperty(PropertyName = "department_ids")]
        public List<string> DepartmentIds;

        [JsonProperty(PropertyName = "date_start")]
        public long DateStart;

        [JsonProperty(PropertyName = "date_end")]
        public long DateEnd;

        [JsonProperty(PropertyName = "file_type")]
        public FileTypeEnum FileType;
    }
}
