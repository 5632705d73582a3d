/*
 * Wraps the raw bytes of a generated report file, read from the JSON field report.
 */
using Newtonsoft.Json;

namespace welbeTra.Core.Units.Reports.DTO
{
    public class FileReportResult
    {
        [JsonProperty(PropertyName = "report")]
        public byte[] Report;
    }
}
