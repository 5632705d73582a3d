/*
 * Stores the form choices for an order report by responsible party: dates, report type, month and
 * period, format flags, departments, an email and an optional payment type.
 */
using welbeTra.Core.Units.Payments.Models;
using System;
using System.Collections.Generic;

namespace welbeTra.Core.Units.Reports.Models
{
    public class OrderReportByResponsibleState
    {
        public DateTime? DateFrom { get; set; }

        public DateTime? DateTo { get; set; }

        public ReportType ReportType { get; set; }

        public int? SelectedMonthIndex { get; set; }

        public ReportPeriodType SelectedReportPeriodType { get; set; }

        public bool PdfSelected { get; set; }

        public bool XlsSelected { get; set; }

        public List<string> SelectedDepartmentIds { get; set; }

        public string Email { get; set; }

        /// <summary>
        /// Qualified with Payments.Models because, inside this namespace, an unqualified
        /// PaymentType would resolve to the Reports.Models class of that name.
        /// </summary>
        public Payments.Models.PaymentType? SelectedPaymentType { get; set; }
    }
}
