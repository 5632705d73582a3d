/*
 * Pairs a display name with a debit/credit report type enum value.
 */
using welbeTra.Core.Units.Reports.Enums;

namespace welbeTra.Core.Units.Reports.Models
{
    public class DebitCreditReportType
    {
        public string Name { get; set; }

        public DebitCreditReportTypeEnum Type { get; set; }
    }
}
