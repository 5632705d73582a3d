/*
 * Plain data holder with order and refund counts as long and order, refund and per-payment-method
 * sums as double.
 */
namespace welbeTra.Core.Common.Models
{
    public class TestRoomFinancialInfoView
    {
        public long OrdersCount { get; set; }

        public double TotalOrdersAmount { get; set; }

        public long RefundsCount { get; set; }

        public double TotalRefundsAmount { get; set; }

        public double CashPaySum { get; set; }

        public double CardPaySum { get; set; }

        public double BankPaySum { get; set; }
    }
}
