/*
 * Stores discount types report form choices: the report type, optional date bounds, a month index
 * and a period type, the format flags, selected department and discount ids, and one email string.
 */
using System;
using System.Collections.Generic;

namespace welbeTra.Core.Units.Reports.Models
{
    public class DiscountTypesReportState
    {
        public ReportType ReportType { get; set; }

        public DateTime? DateFrom { get; set; }

        public DateTime? DateTo { get; set; }

        public int? SelectedMonthIndex { get; set; }

        public ReportPeriodType SelectedReportPeriodType { get; set; }

        public bool PdfSelected { get; set; }

        public bool XlsSelected { get; set; }

        public List<string> SelectedDepartmentIds { get; set; }

        public List<string> SelectedDiscountIds { get; set; }

        public string Email { get; set; }
    }
}
