/*
 * Takes money out of the cashbox. On initialisation it reads the current cashbox balance and
 * pre-fills the amount with it. The eject command rejects any amount above that balance before
 * asking the service to pay it out. AmountString parsing feeds Amount the same way as on the
 * money-in screen, and _frMoney holds the balance read in Initialize.
 */
using System;
using System.Threading.Tasks;

using welbeTra.Core.ViewModels.Abstract;
using welbeTra.Core.Units.Fr.Services.Abstractions;
using mvx = MvvmCross.Core.ViewModels;
using System.Globalization;

namespace welbeTra.Core.ViewModels.Fr
{
    public class MoneyOutViewModel : BaseViewModel
    {
        #region Fields

        private readonly IUnisystemFrService _unisystemFrService;
        private mvx.MvxCommand _ejectMoneyCommand;
        private double _amount;
        private String _amountString;
        /// <summary>
        /// Cashbox balance from Initialize, used as the upper limit for ejection. It stays 0 if the
        /// balance query fails, so only an amount of 0 passes the limit check.
        /// </summary>
        private double _frMoney = 0;

        #endregion

        #region Properties

        public override string Title => GetText("FrMoneyOutMenuItem");



        #endregion


        #region Constructors

        public MoneyOutViewModel(IUnisystemFrService unisystemFrService)
        {
            _unisystemFrService = unisystemFrService;
        }

        #endregion

        #region Methods

        public override async Task Initialize()
        {
            var operationResult = _unisystemFrService.GetCashboxInfo();

            if (!operationResult.OperationSucceed) 
            {
                await AsyncAlertFromResources(string.Format("Fr Error {0}", 
                        operationResult.Result.ResultCode), string.Empty);
            }
            else
            {
                // Only a successful query sets the balance and the pre-filled amount. On failure
                // the fields keep their defaults.
                _frMoney = operationResult.Result.MoneyAmount;

                Amount = operationResult.Result.MoneyAmount; 
                // Formatting uses the current culture and may produce a comma, e.g. 150.5 becomes
                // "150,5". The AmountString setter turns this back into "150.5".
                AmountString = string.Format("{0}", Amount);
            }
        }


        #endregion

        #region Commands


        public mvx.IMvxCommand EjectMoneyCommand
        {
            get => _ejectMoneyCommand ?? (_ejectMoneyCommand = new mvx.MvxCommand(async () =>
            {
                // The limit is checked against the balance read at initialisation, e.g. 200
                // against a balance of 150 shows the alert. Equal amounts pass.
                if (Amount > _frMoney)
                {
                    await AsyncAlertFromResources("InputedMoneyBiggerThanFrMoneyAmount", string.Empty);
                    return;
                }

                // Called only after the limit check passes. On success the screen closes, and on
                // failure the service's result code is shown.
                var result = _unisystemFrService.GetMoneyFromCashbox(Amount);

                
                if (!result.OperationSucceed)
                {
                    await AsyncAlertFromResources(string.Format("Fr Error {0}", 
                        result.Result.ResultCode), string.Empty);
                    return;
                }
                
                await NavigationService.Close(this);
            }));
        }

        #endregion

        #region Custom Properties

        public double Amount
        {
            get => _amount;
            set => SetProperty(ref _amount, value);
        }

        public String AmountString
        {
            get => _amountString;
            set
            {
                value = value?.Replace(',', '.');

                // Parsing writes into _amount, so typed text updates Amount without a change
                // notification. Invalid text resets it to 0.
                if (!double.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out _amount))
                {
                    _amount = 0;
                    SetProperty(ref _amountString, String.Empty);
                    return;
                }

                SetProperty(ref _amountString, value);
            }
        }
        #endregion
    }
}
