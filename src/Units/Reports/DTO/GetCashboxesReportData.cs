/*
 * Request body for a cashbox report, carrying only the output file format.
 */
using welbeTra.Core.Units.Reports.Enums;
using Newtonsoft.Json;

namespace welbeTra.Core.Units.Reports.DTO
{
    public class GetCashboxesReportData
    {
        [JsonProperty(PropertyName = "file_type")]
        public FileTypeEnum FileType;
    }
}
