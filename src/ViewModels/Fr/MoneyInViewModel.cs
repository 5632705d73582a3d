/*
 * Lets the user enter an amount and add that much money to the cashbox through the injected
 * service, closing the screen on success or showing the error code on failure. The text the user
 * types goes into AmountString. Its setter parses the text and writes the parsed number straight
 * into the field behind Amount. The add command reads Amount.
 */
using System;

using welbeTra.Core.ViewModels.Abstract;
using welbeTra.Core.Units.Fr.Services.Abstractions;
using mvx = MvvmCross.Core.ViewModels;
using System.Globalization;

namespace welbeTra.Core.ViewModels.Fr
{
    public class MoneyInViewModel : BaseViewModel
    {
        #region Fields

        private readonly IUnisystemFrService _unisystemFrService;
        private mvx.MvxCommand _addMoneyCommand;
        private double _amount;
        private String _amountString;
        #endregion

        #region Properties

        public override string Title => GetText("MoneyInString");

        #endregion


        #region Constructors

        public MoneyInViewModel(IUnisystemFrService unisystemFrService)
        {
            _unisystemFrService = unisystemFrService;
        }

        #endregion

        #region Methods



        #endregion

        #region Commands


        public mvx.IMvxCommand AddMoneyCommand
        {
            // The command is created on first access and cached, so bindings keep getting the same
            // instance.
            get => _addMoneyCommand ?? (_addMoneyCommand = new mvx.MvxCommand(async () =>
            {
                // The service call is synchronous. On failure, result.Result is still read to get
                // the error code.
                var result = _unisystemFrService.AddMoneyToCashbox(Amount);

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
                // A comma decimal separator is normalised before invariant parsing, e.g. "12,5"
                // becomes "12.5" and parses to 12.5. A null value stays null and fails parsing.
                value = value?.Replace(',', '.');

                // TryParse writes directly into _amount, so Amount changes without raising its own
                // change notification.
                if (!double.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out _amount))
                {
                    // Unparsable text resets the amount to 0 and clears the displayed text.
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
