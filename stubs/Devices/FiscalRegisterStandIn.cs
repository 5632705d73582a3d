// Stands in for the fiscal register on a COM port that the platform drove (not the real device or
// its driver): it keeps the register's cash, shift and receipts in memory and answers with the
// register's error codes, and shows on Output what it prints or does, one line each.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using welbeTra.Core.PlatformAbstractions;
using welbeTra.Core.Units.Departments.Enums;
using welbeTra.Core.Units.Fr.Enums;
using welbeTra.Core.Units.Fr.Models;
using welbeTra.Core.Units.Fr.Services.Abstractions;
using welbeTra.Core.Units.Orders.Models;
using welbeTra.Core.Units.Payments.Models;

namespace welbeTra.Devices
{
    /// <summary>
    /// Fiscal register held in memory. The first fiscal operation opens the shift and the Z report
    /// closes it; cash receipts, refunds and cash in/out move the cash, card ones only the totals.
    /// </summary>
    public class FiscalRegisterStandIn : IUnisystemFrService
    {
        #region Fields

        private readonly ISettingsBaseService _settings;
        private List<string> _openReceipt;
        private List<string> _lastReceipt = new List<string>();

        #endregion

        #region Constructors

        /// <summary>
        /// With settings, InitFrClient takes the port and speed the settings screen saved.
        /// </summary>
        public FiscalRegisterStandIn(ISettingsBaseService settings = null)
        {
            _settings = settings;
        }

        #endregion

        #region Properties

        public string PortNumber { get; set; }

        public int PortSpeed { get; set; }

        public int Password { get; set; }

        /// <summary>
        /// Where the register shows what it prints or does (receipts, reports, cash moves, refusals); none when null.
        /// </summary>
        public TextWriter Output { get; set; }

        /// <summary>
        /// Whether the last InitFrClient found a port; commands answer PortError while it is false.
        /// </summary>
        public bool PortOpen { get; private set; }

        /// <summary>
        /// Cash held in the register.
        /// </summary>
        public double Cash { get; private set; }

        /// <summary>
        /// When the open shift began; a test may move it back to play a shift left open since yesterday.
        /// </summary>
        public DateTime? ShiftStart { get; set; }

        public bool ShiftOpen => ShiftStart.HasValue;

        /// <summary>
        /// A receipt left open by a failed sale or refund; only CancelReceiptOnFr clears it.
        /// </summary>
        public bool ReceiptOpen => _openReceipt != null;

        /// <summary>
        /// Receipts closed since the register was created.
        /// </summary>
        public int ReceiptCount { get; private set; }

        public IReadOnlyList<string> LastReceipt => _lastReceipt;

        /// <summary>
        /// Text of the last X or Z report.
        /// </summary>
        public string LastReport { get; private set; }

        /// <summary>
        /// Shift totals, reset by the Z report.
        /// </summary>
        public double CashSales { get; private set; }

        public double CardSales { get; private set; }

        public double CashRefunds { get; private set; }

        public double CardRefunds { get; private set; }

        public double CashIn { get; private set; }

        public double CashOut { get; private set; }

        #endregion

        #region Methods

        /// <summary>
        /// Takes the port and speed from settings when there are settings, then opens the port if one is set.
        /// </summary>
        public void InitFrClient()
        {
            if (_settings != null)
            {
                PortNumber = _settings.Get<ComPort>(null, "SelectedPort")?.Id;
                PortSpeed = _settings.Get(0, "SelectedPortSpeed");
            }

            PortOpen = !string.IsNullOrEmpty(PortNumber);
            Show(PortOpen ? $"port {PortNumber} at {PortSpeed} baud" : "no port set");
        }

        public TryFrResult<FrResult> PrintOrderOnFr(IEnumerable<OrderServicePOCO> orderServices, PaymentType paymentType, TaxTypeEnum taxType)
        {
            return PrintReceipt(orderServices, paymentType, taxType, false);
        }

        public TryFrResult<FrResult> RefundOrder(List<OrderServicePOCO> orderServices, PaymentType paymentType, TaxTypeEnum taxType)
        {
            return PrintReceipt(orderServices, paymentType, taxType, true);
        }

        public TryFrResult<FrResult> AddMoneyToCashbox(double amount)
        {
            amount = Math.Round(amount, 2);
            var code = Check(true);
            if (code == FrErrorCode.Ok && amount <= 0)
                code = FrErrorCode.BadParameterAtCommandEntry;
            if (code != FrErrorCode.Ok)
                return Result(code);

            ShiftStart ??= DateTime.Now;
            Cash = Math.Round(Cash + amount, 2);
            CashIn = Math.Round(CashIn + amount, 2);
            Show(FormattableString.Invariant($"cash in {amount:0.00}, cash {Cash:0.00}"));
            return Result(FrErrorCode.Ok);
        }

        /// <summary>
        /// More than the register holds is refused with NoMoneyForChange.
        /// </summary>
        public TryFrResult<FrResult> GetMoneyFromCashbox(double amount)
        {
            amount = Math.Round(amount, 2);
            var code = Check(true);
            if (code == FrErrorCode.Ok && amount <= 0)
                code = FrErrorCode.BadParameterAtCommandEntry;
            if (code == FrErrorCode.Ok && amount > Cash)
                code = FrErrorCode.NoMoneyForChange;
            if (code != FrErrorCode.Ok)
                return Result(code);

            ShiftStart ??= DateTime.Now;
            Cash = Math.Round(Cash - amount, 2);
            CashOut = Math.Round(CashOut + amount, 2);
            Show(FormattableString.Invariant($"cash out {amount:0.00}, cash {Cash:0.00}"));
            return Result(FrErrorCode.Ok);
        }

        /// <summary>
        /// A zero receipt; like any fiscal document it opens the shift.
        /// </summary>
        public TryFrResult<FrResult> PrintEmptyReceipt()
        {
            var code = Check(true);
            if (code != FrErrorCode.Ok)
                return Result(code);

            ShiftStart ??= DateTime.Now;
            _lastReceipt = new List<string> { "EMPTY", "TOTAL 0.00" };
            ReceiptCount++;
            ShowReceipt();
            return Result(FrErrorCode.Ok);
        }

        /// <summary>
        /// Drops the open receipt; with none open the command is refused.
        /// </summary>
        public TryFrResult<FrResult> CancelReceiptOnFr()
        {
            if (!Connect())
                return Result(FrErrorCode.PortError);
            if (!ReceiptOpen)
                return Result(FrErrorCode.CommandRestricted);

            _openReceipt = null;
            Show("receipt cancelled");
            return Result(FrErrorCode.Ok);
        }

        public TryFrResult<FrCashboxResult> GetCashboxInfo()
        {
            return Connect()
                ? TryFrResult.Create(true, new FrCashboxResult(Cash, FrErrorCode.Ok))
                : TryFrResult.Create(false, new FrCashboxResult(0, FrErrorCode.PortError));
        }

        /// <summary>
        /// Reports the shift totals and keeps the shift open.
        /// </summary>
        public TryFrResult<FrResult> ExecuteXReport()
        {
            var code = Check(false);
            if (code == FrErrorCode.Ok)
                Show(LastReport = Report("X"));
            return Result(code);
        }

        /// <summary>
        /// Reports the shift totals, closes the shift and resets its totals; the cash stays in the register.
        /// </summary>
        public TryFrResult<FrResult> ExecuteZReport()
        {
            var code = Check(false);
            if (code != FrErrorCode.Ok)
                return Result(code);

            Show(LastReport = Report("Z"));
            ShiftStart = null;
            CashSales = CardSales = CashRefunds = CardRefunds = CashIn = CashOut = 0;
            return Result(FrErrorCode.Ok);
        }

        public TryFrResult<FrDutyResult> CheckIfDutyGreaterThan23Hours()
        {
            return CheckDuty(23);
        }

        public TryFrResult<FrDutyResult> CheckIfDutyGreaterThan24Hours()
        {
            return CheckDuty(24);
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Opens the port on first use, as the driver does; false when no port is set.
        /// </summary>
        private bool Connect()
        {
            if (!PortOpen)
                InitFrClient();
            return PortOpen;
        }

        /// <summary>
        /// Checks shared by the commands: a port, no receipt left open and, for fiscal documents, a
        /// shift not older than 24 hours.
        /// </summary>
        private FrErrorCode Check(bool fiscal)
        {
            if (!Connect())
                return FrErrorCode.PortError;
            if (ReceiptOpen)
                return FrErrorCode.CommandRestricted;
            if (fiscal && ShiftOlderThan(24))
                return FrErrorCode.DutyTimeExpired;
            return FrErrorCode.Ok;
        }

        private bool ShiftOlderThan(int hours)
        {
            return ShiftStart.HasValue && DateTime.Now - ShiftStart.Value > TimeSpan.FromHours(hours);
        }

        private TryFrResult<FrDutyResult> CheckDuty(int hours)
        {
            return Connect()
                ? TryFrResult.Create(true, new FrDutyResult(ShiftOlderThan(hours), FrErrorCode.Ok))
                : TryFrResult.Create(false, new FrDutyResult(false, FrErrorCode.PortError));
        }

        /// <summary>
        /// Opens a receipt, registers each service at its Amount and closes it with the payment. A line
        /// with a negative amount, or a cash refund larger than the cash held, leaves the receipt open.
        /// </summary>
        private TryFrResult<FrResult> PrintReceipt(IEnumerable<OrderServicePOCO> orderServices, PaymentType paymentType, TaxTypeEnum taxType, bool refund)
        {
            var code = Check(true);
            if (code != FrErrorCode.Ok)
                return Result(code);
            if (paymentType == PaymentType.Bank)
                return Result(FrErrorCode.BadPaymentType);
            var items = orderServices?.ToList() ?? new List<OrderServicePOCO>();
            if (items.Count == 0)
                return Result(FrErrorCode.LackCommandData);

            ShiftStart ??= DateTime.Now;
            _openReceipt = new List<string> { refund ? "REFUND" : "SALE" };
            foreach (var item in items)
            {
                if (item.Amount < 0)
                    return Result(FrErrorCode.NegativeSum);
                _openReceipt.Add(FormattableString.Invariant($"{item.Code} {item.Name} {item.Amount:0.00} {taxType}"));
            }

            var total = Math.Round(items.Sum(x => x.Amount), 2);
            var cash = paymentType == PaymentType.Cash;
            if (refund && cash && total > Cash)
                return Result(FrErrorCode.NoMoneyForChange);

            if (cash)
                Cash = Math.Round(refund ? Cash - total : Cash + total, 2);
            if (refund && cash)
                CashRefunds = Math.Round(CashRefunds + total, 2);
            else if (refund)
                CardRefunds = Math.Round(CardRefunds + total, 2);
            else if (cash)
                CashSales = Math.Round(CashSales + total, 2);
            else
                CardSales = Math.Round(CardSales + total, 2);

            _openReceipt.Add(FormattableString.Invariant($"TOTAL {total:0.00} {paymentType}"));
            _lastReceipt = _openReceipt;
            _openReceipt = null;
            ReceiptCount++;
            ShowReceipt();
            return Result(FrErrorCode.Ok);
        }

        private string Report(string kind)
        {
            var shift = ShiftStart.HasValue ? ShiftStart.Value.ToString("yyyy-MM-dd HH:mm") : "closed";
            return FormattableString.Invariant(
                $"{kind} report, shift {shift}: cash sales {CashSales:0.00}, card sales {CardSales:0.00}, cash refunds {CashRefunds:0.00}, card refunds {CardRefunds:0.00}, cash in {CashIn:0.00}, cash out {CashOut:0.00}, cash {Cash:0.00}");
        }

        /// <summary>
        /// A refused command shows its error code.
        /// </summary>
        private TryFrResult<FrResult> Result(FrErrorCode code)
        {
            if (code != FrErrorCode.Ok)
                Show($"refused: {code}");
            return TryFrResult.Create(code == FrErrorCode.Ok, new FrResult(code));
        }

        /// <summary>
        /// The printed receipt on one line: its kind, its lines and its total.
        /// </summary>
        private void ShowReceipt()
        {
            Show($"receipt {_lastReceipt[0]}: {string.Join("; ", _lastReceipt.Skip(1))}");
        }

        private void Show(string line)
        {
            Output?.WriteLine("[fr] " + line);
        }

        #endregion
    }
}
