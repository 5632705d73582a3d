/*
 * Lets the user choose how an order amount is paid (bank, card or cash) and closes with the
 * resulting PaymentEntity as the view model result. Prepare stores the amount that every payment
 * built here uses. The three Allowed flags read only the first department view. Bank and card ask
 * for confirmation and then build a debit payment directly. Cash opens PaymentViewModel and passes
 * its payment back only if one comes back.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Core.ViewModels;
using welbeTra.Core.Common.Models;
using welbeTra.Core.ViewModels.Abstract;
using welbeTra.Core.Units.Payments.Entities;
using welbeTra.Core.Units.Payments.Models;
using welbeTra.Core.Units.Departments.Services.Abstractions;
using welbeTra.Core.ViewModels.Orders.ViewModelUnits;

namespace welbeTra.Core.ViewModels.Orders 
{
	public class PaymentTypeViewModel : BaseViewModel
	{
        /// <summary>
        /// Set only by Prepare; it stays 0 if Prepare gets no parameter or deserialization yields
        /// null.
        /// </summary>
        private double _amount;
        private readonly IDepartmentObserverService _departmentObserverService;
        /// <summary>
        /// Each command is created on first get and cached, so bindings always receive the same
        /// instance.
        /// </summary>
        private MvxAsyncCommand _setBankPaymentTypeCommand;
        private MvxAsyncCommand _setCardPaymentTypeCommand;
        private MvxAsyncCommand _setCashPaymentTypeCommand;

        public PaymentTypeViewModel(IDepartmentObserverService departmentObserverService)
        {
            _departmentObserverService = departmentObserverService;
        }

        public override void Prepare(ViewModelParameter parameter) 
        {
            var viewModelParameter = parameter?.Deserialize<PaymentTypeViewModelParameter>();
            
            if (viewModelParameter == null) return;
            
            _amount = viewModelParameter.Amount;
        }

        public bool CashPayAllowed
        {
            // With no department views this is false, and so are the card and bank flags below.
            get { return _departmentObserverService.DepartmentViews.FirstOrDefault()?.CashPayAllowed ?? false; }
        }

        public bool CardPayAllowed
        {
            get { return _departmentObserverService.DepartmentViews.FirstOrDefault()?.CardPayAllowed ?? false; }
        }

        public bool BankPayAllowed
        {
            get { return _departmentObserverService.DepartmentViews.FirstOrDefault()?.BankPayAllowed ?? false; }
        }

        public IMvxAsyncCommand SetBankPaymentTypeCommand
        {
            get => _setBankPaymentTypeCommand ?? (_setBankPaymentTypeCommand = new MvxAsyncCommand(async () => 
            {
                // If the user declines, nothing is built and the view model stays open without a
                // result.
                var isConfirmed = await UserInteractionService.ConfirmAsync(GetText("BankCashString"));
                
                if (isConfirmed) 
                {     
                    var payment = new PaymentEntity
                    {
                        Id = Guid.NewGuid().ToString(),
                        Amount = _amount
                    };

                    // Bank payments are always debit for the full stored amount and carry no
                    // comment.
                    payment.Type = PaymentType.Bank;

                    payment.DebitCredit = DebitCreditEnum.Debit;
                    
                    await NavigationService.Close(this, new ViewModelResult(payment));
                }
            }));
        }

        public IMvxAsyncCommand SetCardPaymentTypeCommand
        {
            get => _setCardPaymentTypeCommand ?? (_setCardPaymentTypeCommand = new MvxAsyncCommand(async () => 
            {
                var isConfirmed = await UserInteractionService.ConfirmAsync(GetText("CardCashString"));
                
                if (isConfirmed) 
                {     
                    var payment = new PaymentEntity
                    {
                        Id = Guid.NewGuid().ToString(),
                        Amount = _amount
                    };

                    payment.Type = PaymentType.Card;

                    payment.DebitCredit = DebitCreditEnum.Debit;
                    
                    await NavigationService.Close(this, new ViewModelResult(payment));
                }
            }));
        }

        public IMvxAsyncCommand SetCashPaymentTypeCommand
        {
            get => _setCashPaymentTypeCommand ?? (_setCashPaymentTypeCommand = new MvxAsyncCommand(async () => 
            {
                // Cash is not confirmed here; the user enters the tendered money in
                // PaymentViewModel instead.
                var tryResult = await NavigateToPaymentViewModel(PaymentType.Cash);

                // When PaymentViewModel closes without a payment, this view model stays open so
                // another type can be chosen.
                if (tryResult.OperationSucceeded)
                {
                    await NavigationService.Close(this, new ViewModelResult(tryResult.Result));
                }
            }));
        }

        private async Task<TryResult<PaymentEntity>> NavigateToPaymentViewModel(PaymentType paymentType)
        {   
            // Passes the stored amount and the chosen type, which PaymentViewModel copies into its
            // payment.
            var result = await NavigationService.Navigate<PaymentViewModel, ViewModelParameter, ViewModelResult>(new ViewModelParameter(new PaymentViewModelParameter(_amount, paymentType)));

            // A null result, or one that does not deserialize to a PaymentEntity, is reported as
            // an unsucceeded TryResult.
            var paymentEntity = result?.Deserialize<PaymentEntity>();

            if (paymentEntity == null)
            {
                return TryResult.Unsucceed<PaymentEntity>();
            }

            return TryResult.Create(true, paymentEntity);
        }
    }
}
