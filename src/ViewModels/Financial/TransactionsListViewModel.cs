/*
 * Drives a paged, filterable list of money transfers, where the filter is a date range or a month
 * of the current year plus money articles, cashboxes and transfer type. Initialize fills the month
 * names, loads the transfer service, selects every article and restores any saved filter.
 * ApplyFilter checks the filter, fills the shared _getMoneyTransferData request with
 * UTC-millisecond bounds, asks the service for page 0 of 50 rows, and on success saves the filter
 * and resets paging. LoadMore reuses that same request, changes only its Page, and uses a
 * semaphore so that one load runs at a time until an empty page ends paging.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using welbeTra.Core.Common.Enums;
using welbeTra.Core.Common.Extensions;
using welbeTra.Core.Common.Models.ViewModelParameters;
using welbeTra.Core.Helpers;
using welbeTra.Core.Resources;
using welbeTra.Core.Units.Financial.DTO;
using welbeTra.Core.Units.Financial.Models;
using welbeTra.Core.Units.Financial.Services.Abstractions;
using welbeTra.Core.Units.Reports.Enums;
using welbeTra.Core.Units.Reports.Models;
using welbeTra.Core.ViewModels.Abstract;
using MvvmCross.Core.ViewModels;

namespace welbeTra.Core.ViewModels.Financial
{
    public class TransactionsListViewModel : BaseViewModel
    {
        public override string Title => GetText("FinancialWindowTitle");
		
        private readonly IMoneyTransferOperationService _moneyTransferOperationService;
        private readonly IFinancialListStateSaveService _financialListStateSaveService;
        private FinancialInfoListState _infoListState;

        public TransactionsListViewModel(
            IMoneyTransferOperationService moneyTransferOperationService, 
            IFinancialListStateSaveService financialListStateSaveService)
        {
            _moneyTransferOperationService = moneyTransferOperationService;
            _financialListStateSaveService = financialListStateSaveService;
            
            // The list object is read from the service once, here, so the view binds to whatever
            // instance the service held at construction.
            MoneyTransferList = _moneyTransferOperationService.MoneyTransferList;
            // This may be null when no state was saved, in which case RecoverListState leaves the
            // defaults from Initialize untouched.
            _infoListState = _financialListStateSaveService.ListState;
        }

        /// <summary>
        /// The initial count of 1 lets only one LoadMore body run at a time, so overlapping scroll
        /// triggers cannot request the same page twice.
        /// </summary>
        readonly SemaphoreSlim _blocker = new SemaphoreSlim(1);
        /// <summary>
        /// This one request object is shared by ApplyFilter and LoadMore: ApplyFilter sets every
        /// filter field, and LoadMore changes only Page.
        /// </summary>
        readonly GetMoneyTransferData _getMoneyTransferData = new GetMoneyTransferData();

        bool _canLoadMore = true;
        int _currentPage = 0;

        public override async Task Initialize()
        {
            await ServerCommandWrapperService.ServerCommandWrapperWithBusy(async () =>
            {
                // Period is chosen as the default type here, before the service loads, so a
                // restored state at the end can override it.
                InitMonths();

                SelectedReportPeriodType = ReportPeriodTypes.FirstOrDefault(x => x.Type == ReportPeriodEnum.Period);
                
                await _moneyTransferOperationService.Initialize();

                // Copying the full article source into the selection means every article starts
                // selected, which satisfies the non-empty article check in ApplyFilter.
                MoneyTransferList.SelectedMoneyArticlesItemsSource = new MvxObservableCollection<MoneyArticle>(
                    MoneyTransferList.MoneyArticleItemsSource);

                // This runs last so that the saved choices replace the defaults set above.
                RecoverListState();
            });
        }

        private void RecoverListState()
        {
            if (_infoListState == null)
                return;
            
            // The match is by Type rather than by reference, because this view model builds its
            // own ReportPeriodType instances; if nothing matches, the selection becomes null and
            // ApplyFilter will alert.
            SelectedReportPeriodType = ReportPeriodTypes.FirstOrDefault(x => x.Type == _infoListState.SelectedReportPeriodType.Type);
                    
            SelectedDateFrom = _infoListState.DateFrom;
            SelectedDateTo = _infoListState.DateTo;
                   
            SelectedMonthIndex = _infoListState.SelectedMonthIndex;
        }

        #region Properties

        private MoneyTransferListPOCO _moneyTransferList;
        public MoneyTransferListPOCO MoneyTransferList
        {
            get => _moneyTransferList;
            set => SetProperty(ref _moneyTransferList, value);
        }
       
        #endregion

        #region Commands

        private MvxAsyncCommand _applyFilterCommand;
        public IMvxAsyncCommand ApplyFilterCommand
        {
            get
            {
                return _applyFilterCommand ??= new MvxAsyncCommand(async () =>
                {
                    await ServerCommandWrapperService.ServerCommandWrapperWithBusy(async () =>
                    {
                        if (await CheckSelectedTypeAndPeriod() == false)
                            return;

                        // Both start and end begin at today and are replaced only by the Month or
                        // Period branch below.
                        DateTime start = DateTime.Today, end = DateTime.Today;

                        if (SelectedReportPeriodType.Type == ReportPeriodEnum.Month)
                        {
                            if (await CheckMonthPeriodTypeData() == false)
                                return;

                            // SelectedMonthIndex is 0-based and the year is always the current
                            // one; for example, index 2 gives start March 1 and end April 1 minus
                            // one second, i.e. March 31 23:59:59, while index 11 gives end January
                            // 1 of next year minus one second.
                            start = new DateTime(DateTime.Today.Year, SelectedMonthIndex.Value + 1, 1);
                            end = new DateTime(
                                    SelectedMonthIndex.Value == 11 ? DateTime.Today.Year + 1 : DateTime.Today.Year, 
                                    SelectedMonthIndex.Value == 11 ? 1 : SelectedMonthIndex.Value + 2, 1)
                                .AddSeconds(-1);
                        }

                        if (SelectedReportPeriodType.Type == ReportPeriodEnum.Period)
                        {
                            if (await CheckDatesPeriodTypeData() == false)
                                return;

                            start = SelectedDateFrom.Value.Date;
                            // The end is pushed to 23:59:59 so that the whole To day is included;
                            // with From equal to To the range covers exactly that one day.
                            end = SelectedDateTo.Value.Date.AddHours(23).AddMinutes(59).AddSeconds(59);
                        }

                        // A filter with no articles selected is refused before any request is
                        // built.
                        if (MoneyTransferList?.SelectedMoneyArticlesItemsSource == null ||
                            !MoneyTransferList.SelectedMoneyArticlesItemsSource.Any())
                        {
                            await AsyncAlertFromResources("SelectMoneyArticlesItemsSourceString");
                            return;
                        }

                        // The local start and end are converted to UTC and then to milliseconds by
                        // DateConvertor.
                        _getMoneyTransferData.DateStart = DateConvertor.DateTimeInUtcMilliseconds(start.ToUniversalTime());
                        _getMoneyTransferData.DateEnd = DateConvertor.DateTimeInUtcMilliseconds(end.ToUniversalTime());

                        // Every applied filter restarts from page 0 with 50 rows per page.
                        _getMoneyTransferData.Page = 0;
                        _getMoneyTransferData.Count = 50;

                        _getMoneyTransferData.ArticleIds =
                            MoneyTransferList.SelectedMoneyArticlesItemsSource?.Select(x => x.Id).ToList();

                        // Null-conditional reads send null for any cashbox or type that is not
                        // selected.
                        _getMoneyTransferData.CashboxSenderId = MoneyTransferList.SelectedSenderCashbox?.Id;
                        _getMoneyTransferData.CashboxReceiverId = MoneyTransferList.SelectedReceiverCashbox?.Id;
                        _getMoneyTransferData.Type = MoneyTransferList.SelectedMoneyTransferType?.Type;

                        var result = await _moneyTransferOperationService.ApplyFilter(_getMoneyTransferData);

                        if (result.OperationSucceeded == false)
                        {
                            // On failure, the result's Result is used as the resource key of the
                            // alert text.
                            await AsyncAlertFromResources(result.Result);
                        }
                        else
                        {
                            // The filter is saved only after the service accepts it, so a rejected
                            // or failed filter is never restored later.
                            SaveFinancialState();
                            
                            // After page 0 has loaded, the next LoadMore asks for page 1, and
                            // paging starts again for the new filter.
                            _currentPage = 1;
                            _canLoadMore = true;
                        }
                    });
                });
            }
        }
        
        /// <summary>
        /// Creates the state object on first use, copies the current filter into it, and hands it
        /// to the service before asking the service to persist it.
        /// </summary>
        private void SaveFinancialState()
        {
            if (_infoListState == null)
            {
                _infoListState = new FinancialInfoListState();
            }
            
            _infoListState.SelectedReportPeriodType = SelectedReportPeriodType;
            
            _infoListState.DateFrom = SelectedDateFrom;
            _infoListState.DateTo = SelectedDateTo;
                    
            _infoListState.SelectedMonthIndex = SelectedMonthIndex;                          
            
            _financialListStateSaveService.ListState = _infoListState;
            _financialListStateSaveService.SaveState();
        }
        
        private MvxAsyncCommand _newTransactionCommand;
        public IMvxAsyncCommand NewTransactionCommand
        {
            get
            {
                return _newTransactionCommand ??= new MvxAsyncCommand(async () =>
                {
                    // A new transaction is opened in Create mode with no id and no existing
                    // transfer.
                    await NavigationService.Navigate<AddTransactionViewModel, ViewModelParameter>(
                        new ViewModelParameter(new MoneyTransferParameter
                        {
                            Id = null,
                            Operation = Operation.Create,
                            MoneyTransfer = null
                        }));
                });
            }
        }

        private MvxAsyncCommand<MoneyTransferPOCO> _selectionChangedCommand; 
        public IMvxAsyncCommand<MoneyTransferPOCO> SelectionChangedCommand
        {
            get 
            {
                return _selectionChangedCommand ??= new MvxAsyncCommand<MoneyTransferPOCO>(async item =>
                {
                    // A null item, such as when the selection is cleared, does nothing.
                    if (item == null)
                        return;

                    await NavigationService.Navigate<AddTransactionViewModel,
                        ViewModelParameter>(
                        new ViewModelParameter(new MoneyTransferParameter
                        {
                            Id = item.Id,
                            Operation = Operation.Update,
                            MoneyTransfer = item
                        }));
                });
            }
        }

        public override ICommand CloseCommand
        {
            get
            {
                return _closeCommand ??= new MvxCommand(async () =>
                {
                    // Closing is skipped when CanClose returns false.
                    if (!await CanClose())
                        return;

                    await NavigationService.Close(this);
                });
            }
        }

        private MvxCommand _closeCommand;
        
        public MvxCommand LoadMore
        {
            get
            {
                return _loadMore ??= new MvxCommand(async () =>
                {
                    // Because of ConfigureAwait(false), the code after this await may continue on
                    // a thread-pool thread.
                    await _blocker.WaitAsync().ConfigureAwait(false);
                    IsMoreLoading = true;

                    await ServerCommandWrapperService.ServerCommandWrapperParallelWithoutNotify(async () =>
                    {
                        // Once an empty page has been seen, later calls do nothing but toggle
                        // IsMoreLoading until ApplyFilter sets this flag again.
                        if (_canLoadMore)
                        {
                            _getMoneyTransferData.Page = _currentPage;

                            // The service is given the same request that the last filter built,
                            // with only Page changed.
                            var result = await _moneyTransferOperationService.LoadMore(_getMoneyTransferData);

                            // On failure the page counter is not advanced, so the next call asks
                            // for the same page again.
                            if (result.OperationSucceeded == false)
                                return;

                            // The counter advances even when the page came back empty; that page
                            // number stays unused because paging then stops.
                            _currentPage += 1;

                            // A page with zero items ends paging until the next applied filter.
                            if (result.Result == 0) _canLoadMore = false;
                        }
                    });

                    IsMoreLoading = false;
                    _blocker.Release();
                });
            }
        }

        private MvxCommand _loadMore;
        
        private bool _isMoreLoading;
        
        public bool IsMoreLoading
        {
            get => _isMoreLoading;
            set => SetProperty(ref _isMoreLoading, value);
        }

        private int? _selectedMonthIndex;
        public int? SelectedMonthIndex
        {
            get => _selectedMonthIndex;
            set => SetProperty(ref _selectedMonthIndex, value);
        }

        private List<string> _monthList;
        public List<string> MonthList
        {
            get => _monthList;
            set => SetProperty(ref _monthList, value);
        }

        /// <summary>
        /// Fills MonthList with the month names of the translator's culture, each starting with an
        /// upper-case letter.
        /// </summary>
        private void InitMonths()
        {
            var dateTimeFormat = DateTimeFormatInfo.GetInstance(Translator.CultureInfo);
            
            if (dateTimeFormat == null) return;

            // MonthNames has 13 entries, and for 12-month calendars the last is empty; filtering
            // out empty names leaves 12, so index 0 is January, as the Month branch of ApplyFilter
            // expects.
            var monthNames = dateTimeFormat.MonthNames
                .Where(x => !string.IsNullOrEmpty(x))
                .Select(x => x.GetFirstUpperCase());
            
            MonthList = monthNames.ToList();
        }

        private DateTime? _selectedDateFrom;

        /// <summary>
        /// Setting the selected date also sets the display date, while setting DisplayDateFrom
        /// alone leaves the selected date unchanged.
        /// </summary>
        public DateTime? SelectedDateFrom
        {
            get => _selectedDateFrom;
            set
            {
                SetProperty(ref _selectedDateFrom, value);
                DisplayDateFrom = value;
            }
        }

        private DateTime? _displayDateFrom;

        public DateTime? DisplayDateFrom
        {
            get => _displayDateFrom;
            set => SetProperty(ref _displayDateFrom, value);
        }

        private DateTime? _selectedDateTo;

        /// <summary>
        /// Works like SelectedDateFrom: the value is also copied into DisplayDateTo.
        /// </summary>
        public DateTime? SelectedDateTo
        {
            get => _selectedDateTo;
            set
            {
                SetProperty(ref _selectedDateTo, value);
                DisplayDateTo = value;
            }
        }

        private DateTime? _displayDateTo;

        public DateTime? DisplayDateTo
        {
            get => _displayDateTo;
            set => SetProperty(ref _displayDateTo, value);
        }

        private bool _showOpenCalendarFrom;

        public bool ShowOpenCalendarFrom
        {
            get => _showOpenCalendarFrom;
            set => SetProperty(ref _showOpenCalendarFrom, value);
        }

        private bool _showOpenCalendarTo;

        public bool ShowOpenCalendarTo
        {
            get => _showOpenCalendarTo;
            set => SetProperty(ref _showOpenCalendarTo, value);
        }

        private ReportPeriodType _selectedReportPeriodType;

        /// <summary>
        /// Choosing Month closes both calendars, because month mode uses no dates; choosing Period
        /// or null leaves them as they were.
        /// </summary>
        public ReportPeriodType SelectedReportPeriodType
        {
            get => _selectedReportPeriodType;
            set
            {
                if (value != null && value.Type == ReportPeriodEnum.Month)
                {
                    ShowOpenCalendarFrom = false;
                    ShowOpenCalendarTo = false;
                }

                SetProperty(ref _selectedReportPeriodType, value);
            }
        }

        /// <summary>
        /// The display names are translated once, when the view model is constructed.
        /// </summary>
        private List<ReportPeriodType> _reportPeriodTypes = new List<ReportPeriodType>
        {
            new ReportPeriodType
            {
                Name = Translator.GetText("PeriodTypeString"),
                Type = ReportPeriodEnum.Period
            },
            new ReportPeriodType
            {
                Name = Translator.GetText("MonthTypeString"),
                Type = ReportPeriodEnum.Month
            }
        };

        public List<ReportPeriodType> ReportPeriodTypes
        {
            get => _reportPeriodTypes;
            set => SetProperty(ref _reportPeriodTypes, value);
        }

        private async Task<bool> CheckSelectedTypeAndPeriod()
        {
            if (SelectedReportPeriodType == null)
            {
                await AsyncAlertFromResources("SelectReportPeriodTypeString");

                return false;
            }

            return true;
        }

        /// <summary>
        /// A range is refused when either date is missing or when To is before From; equal dates
        /// are allowed.
        /// </summary>
        private async Task<bool> CheckDatesPeriodTypeData()
        {
            if (!SelectedDateFrom.HasValue || !SelectedDateTo.HasValue)
            {
                await AsyncAlertFromResources("SelectPeriodDatesString");

                return false;
            }

            if (SelectedDateTo.Value < SelectedDateFrom.Value)
            {
                await AsyncAlertFromResources("WrongPeriodDataString");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Month mode needs a month index; its 0 to 11 range comes from the picker over MonthList.
        /// </summary>
        private async Task<bool> CheckMonthPeriodTypeData()
        {
            if (!SelectedMonthIndex.HasValue)
            {
                await AsyncAlertFromResources("SelectMonthString");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Toggles the From calendar and always closes the To calendar, so at most one calendar is
        /// open at a time.
        /// </summary>
        public ICommand EditSelectedDateFromCommand
        {
            get
            {
                return _editSelectedDateFromCommand ??= new MvxCommand(async () =>
                {
                    ShowOpenCalendarTo = false;
                    ShowOpenCalendarFrom = !ShowOpenCalendarFrom;
                });
            }
        }

        /// <summary>
        /// This mirrors EditSelectedDateFromCommand: it toggles the To calendar and closes the From
        /// calendar.
        /// </summary>
        public ICommand EditSelectedDateToCommand
        {
            get
            {
                return _editSelectedDateToCommand ??= new MvxCommand(async () =>
                {
                    ShowOpenCalendarFrom = false;
                    ShowOpenCalendarTo = !ShowOpenCalendarTo;
                });
            }
        }

        private MvxCommand _editSelectedDateFromCommand;
        private MvxCommand _editSelectedDateToCommand;
        #endregion
    }
}
