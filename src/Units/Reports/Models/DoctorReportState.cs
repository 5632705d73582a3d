/*
 * Stores doctor report form choices: dates, the report type, the month and period, the format
 * flags, services, discounts, departments, a rounding value, a minimum amount and an emails
 * string.
 */
using System;
using System.Collections.Generic;

namespace welbeTra.Core.Units.Reports.Models
{
    public class DoctorReportState
    {
        public DateTime? DateFrom { get; set; }

        public DateTime? DateTo { get; set; }

        public ReportType ReportType { get; set; }

        public int? SelectedMonthIndex { get; set; }

        public ReportPeriodType SelectedReportPeriodType { get; set; }

        public bool PdfSelected { get; set; }

        public bool XlsSelected { get; set; }

        /// <summary>
        /// Held here as one string, while GetDoctorReportData carries exclude_service_codes as a
        /// list of strings.
        /// </summary>
        public string ServicesString { get; set; }

        public List<string> SelectedDiscountIds { get; set; }

        public List<string> SelectedDepartmentIds { get; set; }

        public int RoundTo { get; set; }

        public double MinimumAmount { get; set; }

        public string Emails { get; set; }
    }
}
