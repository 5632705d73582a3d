/*
 * Plain holder, with no serialization attributes, for the transfer list's filter choices: a
 * nullable date range and month index, a report period kind, sender and receiver cashbox ids,
 * article ids and a transfer type.
 */
namespace welbeTra.Core.Units.Financial.Models
{
    using System;
    using System.Collections.Generic;
    using Reports.Models;

    public class FinancialInfoListState
    {
        public DateTime? DateFrom { get; set; }

        public DateTime? DateTo { get; set; }

        public int? SelectedMonthIndex { get; set; }

        public ReportPeriodType SelectedReportPeriodType { get; set; }

        public string SelectedCashboxSenderId { get; set; }

        public string SelectedCashboxReceiverId { get; set; }

        public List<string> SelectedArticleIds { get; set; }

        public MoneyTransferType SelectedMoneyTransferType { get; set; }
    }
}
