using welbeTra.Core.Units.Reports.Enums;

namespace welbeTra.Core.Units.Reports.Models
{
    /// <summary>
    /// Pairs a report type enum value with a display name.
    /// </summary>
    public class ReportType
    {
        public ReportTypeEnum Type { get; set; }

        public string Name { get; set; }
    }
}
