/*
 * Stores debit/credit report form choices: optional date bounds, the chosen report type, a month
 * index and a period type, the PDF and XLS flags, the selected department ids and one email
 * string.
 */
using System;
using System.Collections.Generic;

namespace welbeTra.Core.Units.Reports.Models
{
    public class DebitCreditReportState
    {
        public DateTime? DateFrom { get; set; }

        public DateTime? DateTo { get; set; }

        public DebitCreditReportType DebitCreditReportType { get; set; }

        public int? SelectedMonthIndex { get; set; }

        public ReportPeriodType SelectedReportPeriodType { get; set; }

        public bool PdfSelected { get; set; }

        public bool XlsSelected { get; set; }

        public List<string> SelectedDepartmentIds { get; set; }

        public string Email { get; set; }
    }
}
