using welbeTra.Core.Units.Reports.Enums;

namespace welbeTra.Core.Units.Reports.Models
{
    /// <summary>
    /// Pairs a report period enum value with a display name.
    /// </summary>
    public class ReportPeriodType
    {
        public ReportPeriodEnum Type { get; set; }

        public string Name { get; set; }
    }
}
