/*
 * Stores credit report form choices: optional start and end dates, an optional month index, the
 * period type, the PDF and XLS flags and one email string.
 */
using System;

namespace welbeTra.Core.Units.Reports.Models
{
    public class CreditReportState
    {
        public DateTime? DateFrom { get; set; }

        public DateTime? DateTo { get; set; }

        public int? SelectedMonthIndex { get; set; }

        public ReportPeriodType SelectedReportPeriodType { get; set; }

        public bool PdfSelected { get; set; }

        public bool XlsSelected { get; set; }

        public string Email { get; set; }
    }
}
