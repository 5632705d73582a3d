/*
 * Loads the cashboxes from the cashbox API when the view model initializes and exposes them for
 * binding. The user picks one into SelectedCashbox. The select command then closes this view model
 * and hands that cashbox back to the caller as its result, or shows an alert if nothing has been
 * picked yet.
 */
using System.Threading.Tasks;
using welbeTra.Core.Units.Financial.API.Abstractions;
using MvvmCross.Core.Navigation;
using MvvmCross.Core.ViewModels;
using welbeTra.Core.Units.Callouts.Entities;
using welbeTra.Core.Units.Financial.DTO;
using welbeTra.Core.Units.Financial.Models;
using welbeTra.Core.ViewModels.Abstract;

namespace welbeTra.Core.ViewModels.Orders
{
    public class CalloutRefundViewModel : BaseViewModel
    {
        #region Ctor

        private readonly ICashboxApiService _cashboxApiService;

        /// <summary>
        /// Stays null until Initialize gets a successful response, so bound views must handle a
        /// null source.
        /// </summary>
        private MvxObservableCollection<Cashbox> _cashboxesItemsSource;
        private Cashbox _selectedCashbox;

        private MvxAsyncCommand _selectCashboxCommand;
        private CalloutEntity _callout;

        public CalloutRefundViewModel(
            ICashboxApiService cashboxApiService)
        {
            _cashboxApiService = cashboxApiService;
        }

        #endregion //Ctor

        #region Inherited methods

        public override async Task Initialize()
        {
            // The API call runs inside ServerCommandWrapperWithBusy rather than being awaited
            // directly.
            await ServerCommandWrapperService.ServerCommandWrapperWithBusy(async () =>
            {
                var cashboxesResult = await _cashboxApiService.GetCashboxes();
                // On a failed result nothing is assigned, leaving the previous collection
                // (initially null) in place.
                if (cashboxesResult.OperationSucceeded)
                {
                    // A new collection is assigned through the setter so SetProperty raises change
                    // notification.
                    CashboxesItemsSource =
                        new MvxObservableCollection<Cashbox>(cashboxesResult.Result.Cashboxes);
                }
            });
        }

        #endregion //Inherited methods
        
        #region Properties & Getters & Setters

        public MvxObservableCollection<Cashbox> CashboxesItemsSource
        {
            get => _cashboxesItemsSource;
            set => SetProperty(ref _cashboxesItemsSource, value);
        }

        public Cashbox SelectedCashbox
        {
            get => _selectedCashbox;
            set => SetProperty(ref _selectedCashbox, value);
        }

        #endregion // Properties & Getters & Setters

        #region Commands

        /// <summary>
        /// The command is created on first access and cached in the backing field, so every later
        /// read returns the same instance.
        /// </summary>
        public IMvxAsyncCommand SelectCashboxCommand =>
            _selectCashboxCommand ?? (_selectCashboxCommand = new MvxAsyncCommand(async () =>
                {
                   if (SelectedCashbox == null)
                   {
                       await AsyncAlertFromResources(
                           "SelectCashboxPleaseString",
                           "");
                   }
                   else
                   {
                       // The chosen cashbox travels back to whoever opened this view model,
                       // wrapped in a ViewModelResult.
                       await NavigationService.Close(this, new ViewModelResult(SelectedCashbox));  
                   }
                }));

        public CalloutEntity Callout
        {
            get => _callout;
            set => SetProperty(ref _callout, value);
        }
        
        #endregion //Commands
    }
}
