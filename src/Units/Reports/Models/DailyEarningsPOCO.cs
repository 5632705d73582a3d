/*
 * Bindable view item for one department's daily earnings, built from a DailyEarning row. Init
 * copies every value and uses the department id as Id. Equals matches an incoming row to this item
 * by that id alone, and NeedUpdate reports whether any shown value differs, so identity and
 * content are checked separately. LocalizationBinding and RefreshLocale let bound views re-read
 * text without any change to the figures.
 */
using MvvmCross.Core.ViewModels;
using welbeTra.Core.Common.Models;

namespace welbeTra.Core.Units.Reports.Models
{
    public class DailyEarningsPOCO : RangedCollectionPOCO<DailyEarning>
    {
        private string _localizationBinding;

        public override string Id { get; set; }

        /// <summary>
        /// Sets plain auto-properties, which raise no change notification; of the members here,
        /// only LocalizationBinding goes through SetProperty.
        /// </summary>
        public override void Init(DailyEarning dailyEarning)
        {
            Id = dailyEarning.DepartmentId;

            DepartmentName = dailyEarning.DepartmentName;
            OrderAmount = dailyEarning.OrderAmount;
            OrderCount = dailyEarning.OrderCount;
            RefundAmount = dailyEarning.RefundAmount;
            RefundCount = dailyEarning.RefundCount;
            CardPaymentAmount = dailyEarning.CardPaymentAmount;
            CashPaymentAmount = dailyEarning.CashPaymentAmount;
            BankPaymentAmount = dailyEarning.BankPaymentAmount;
            TotalPaymentAmount = dailyEarning.TotalPaymentAmount;
        }

        /// <summary>
        /// Uses exact == on the doubles as well, so 10.0 against 10.000001 counts as a change. Id
        /// is not compared here because Equals handles it.
        /// </summary>
        public override bool NeedUpdate(DailyEarning dailyEarning)
        {
            return !(DepartmentName == dailyEarning.DepartmentName
                    && OrderAmount == dailyEarning.OrderAmount
                    && OrderCount == dailyEarning.OrderCount
                    && RefundAmount == dailyEarning.RefundAmount
                    && RefundCount == dailyEarning.RefundCount
                    && TotalPaymentAmount == dailyEarning.TotalPaymentAmount
                    && CardPaymentAmount == dailyEarning.CardPaymentAmount
                    && BankPaymentAmount == dailyEarning.BankPaymentAmount
                    && CashPaymentAmount == dailyEarning.CashPaymentAmount);
        }

        /// <summary>
        /// Matches on department id only, so a row with the same id but different amounts still
        /// counts as equal. A null argument throws NullReferenceException.
        /// </summary>
        public override bool Equals(DailyEarning dailyEarning)
        {
            return this.Id == dailyEarning.DepartmentId;
        }

        public string DepartmentName { get; set; }

        public int OrderCount { get; set; }

        public double OrderAmount { get; set; }

        public int RefundCount { get; set; }

        public double RefundAmount { get; set; }

        public double TotalPaymentAmount { get; set; }

        public double CardPaymentAmount { get; set; }

        public double CashPaymentAmount { get; set; }

        public double BankPaymentAmount { get; set; }

        /// <summary>
        /// Goes through the base class's SetProperty, unlike the other properties here.
        /// </summary>
        public string LocalizationBinding { get => _localizationBinding; set => SetProperty(ref _localizationBinding, value); }

        /// <summary>
        /// Raises PropertyChanged for LocalizationBinding without changing its value, so views
        /// bound to it re-read it.
        /// </summary>
        public void RefreshLocale()
        {
            this.RaisePropertyChanged(nameof(LocalizationBinding));
        }
    }
}
