/*
 * Takes the cash the user hands over for an order, shows the change, and closes with a debit
 * PaymentEntity on Pay. Prepare sets the order amount and payment type. The UserMoneyAmount setter
 * parses the entered text into a number and refreshes ChangeAmount. PayCommand refuses to close
 * while the change is negative.
 */
using System;
using System.Globalization;
using MvvmCross.Core.ViewModels;
using welbeTra.Core.ViewModels.Abstract;
using welbeTra.Core.Units.Payments.Entities;
using welbeTra.Core.Units.Payments.Models;
using welbeTra.Core.ViewModels.Orders.ViewModelUnits;

namespace welbeTra.Core.ViewModels.Orders 
{
	public class PaymentViewModel : BaseViewModel
	{
        private PaymentType _paymentType;
        private MvxAsyncCommand _payCommand;
        private string _comment;
        private double _orderAmount;
        /// <summary>
        /// The parsed value of UserMoneyAmount; it is 0 whenever the text does not parse.
        /// </summary>
        private double _userMoney;
        private string _userMoneyAmount;

        public override void Prepare(ViewModelParameter parameter)
        {
            var viewModelParameter = parameter?.Deserialize<PaymentViewModelParameter>();
            
            if (viewModelParameter == null) return;

            OrderAmount = viewModelParameter.Amount;
            _paymentType = viewModelParameter.Type;
        }

        public string Comment 
        { 
            get => _comment;
            set => SetProperty(ref _comment, value);
        }

        public double OrderAmount 
        { 
            get => _orderAmount;
            set => SetProperty(ref _orderAmount, value);
        }

        public string UserMoneyAmount 
        {
            get => _userMoneyAmount;
            set 
            {
                // Lets a comma serve as the decimal separator, so "12,5" parses as 12.5 under the
                // invariant culture.
                value = value?.Replace(',', '.');

                if (!double.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out _userMoney)) 
                {
                    // Input that does not parse, including null, clears the displayed text. For
                    // example, "abc" leaves the text empty and the money at 0.
                    _userMoney = 0;

                    SetProperty(ref _userMoneyAmount, string.Empty);
                }
                else
                {
                    SetProperty(ref _userMoneyAmount, value);
                }

                // ChangeAmount depends on _userMoney, so it is refreshed after every set,
                // including rejected ones.
                RaisePropertyChanged(() => ChangeAmount);        
            }
        }

        public double ChangeAmount 
        {
            // For example, 10 tendered against an order of 12.5 gives -2.5, which blocks
            // PayCommand.
            get => Math.Round(_userMoney - OrderAmount, 2);
        }

        public IMvxAsyncCommand PayCommand
        {
            get => _payCommand ?? (_payCommand = new MvxAsyncCommand(async () =>
            {
                // Empty or invalid input counts as 0 tendered, so any positive order amount is
                // refused here.
                if (ChangeAmount < 0)
                {
                    await UserInteractionService.AlertAsync(GetText("ChangeAmountLessThanZeroCheckUserAmountValueString"));
                    return;
                }

                var payment = new PaymentEntity
                {
                    Id = Guid.NewGuid().ToString(),
                    Amount = OrderAmount,
                    Comment = Comment,
                    Type = _paymentType,
                    DebitCredit = DebitCreditEnum.Debit
                };

                await NavigationService.Close(this, new ViewModelResult(payment));
            }));
        }
    }
}
