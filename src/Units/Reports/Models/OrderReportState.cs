/*
 * Stores order report form choices: dates, report type, month and period, format flags, a services
 * string, selected discount and department ids, an email and an optional payment type.
 */
using welbeTra.Core.Units.Payments.Models;
using System;
using System.Collections.Generic;

namespace welbeTra.Core.Units.Reports.Models
{
    public class OrderReportState
    {
        public DateTime? DateFrom { get; set; }

        public DateTime? DateTo { get; set; }

        public ReportType ReportType { get; set; }

        public int? SelectedMonthIndex { get; set; }

        public ReportPeriodType SelectedReportPeriodType { get; set; }

        public bool PdfSelected { get; set; }

        public bool XlsSelected { get; set; }

        public string ServicesString { get; set; }

        public List<string> SelectedDiscountIds { get; set; }

        public List<string> SelectedDepartmentIds { get; set; }

        public string Email { get; set; }

        /// <summary>
        /// Qualified with Payments.Models because an unqualified PaymentType here would resolve to
        /// the Reports.Models class.
        /// </summary>
        public Payments.Models.PaymentType? SelectedPaymentType { get; set; }
    }
}
