/*
 * Backs the cabinet screen that lists one day's orders, pages through them and searches them, and
 * opens the order, refund and repeat screens. Loading, searching and paging each wait on a
 * single-slot semaphore before they replace or extend ItemsSource, and they share the offset, the
 * page size and the can-load-more flag. The date, my-orders and search-text setters start reloads
 * themselves. Notification hub events merge or remove orders in place, and messenger messages send
 * per-order actions through checks to navigation. OnDestroy detaches the handlers that the
 * constructor and Initialize attach.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Linq;
using MvvmCross.Core.ViewModels;
using MvvmCross.Plugins.Messenger;
using MvvmCross.Platform;
using welbeTra.Core.Common.Models;
using welbeTra.Core.Common.Models.Messages;
using welbeTra.Core.Common.Enums;
using welbeTra.Core.Resources;
using welbeTra.Core.Units.Fr.Enums;
using welbeTra.Core.Units.Fr.Models;
using welbeTra.Core.Units.Departments.DbViews;
using welbeTra.Core.Units.Fr.Services.Abstractions;
using welbeTra.Core.Units.Orders.DbViews;
using welbeTra.Core.Units.Orders.Models;
using welbeTra.Core.Units.Orders.Collections;
using welbeTra.Core.Units.Orders.Services.Abstractions;
using welbeTra.Core.Units.Orders.Entities;
using welbeTra.Core.Units.Orders.Comparers;
using welbeTra.Core.Units.Orders.Enums;
using welbeTra.Core.Units.Companies.Services.Abstractions;
using welbeTra.Core.Units.Payments.Models;
using welbeTra.Core.Units.Payments.Services.Abstractions;
using welbeTra.Core.Helpers;
using welbeTra.Core.Units.Profile.Abstractions;
using welbeTra.Core.Units.Duties.Services.Abstractions;
using welbeTra.Core.ViewModels.Orders;
using welbeTra.Core.ViewModels.Abstract;
using welbeTra.Core.Units.Departments.Services.Abstractions;
using welbeTra.Core.Common.Abstractions;
using welbeTra.Core.PlatformAbstractions;

namespace welbeTra.Core.ViewModels.Cabinet
{
    public class TestRoomViewModel : BaseCabinetViewModel
    {
        #region Fields

        private readonly INotificationHubService _notificationHubService;
        private readonly IOrderCacheService _orderCacheService;
        private readonly IOrdersSearchService _ordersSearchService;
        private readonly ICompanyCacheService _companyCacheService;
        private readonly IProfileService _profileService;
        private readonly IUnisystemFrService _unisystemFrService;
        private readonly IDutyOperationService _dutyOperationService;
        private readonly IDepartmentObserverService _departmentObserverService;
        private readonly ISynchronizeService _synchronizeService;

        /// <summary>
        /// Offset for the next page. Each fresh load or search resets it to 0, and every fetch
        /// advances it by the page size, so after the first page of 60 it is 60.
        /// </summary>
        private int _currentOffset;
        /// <summary>
        /// Page size. A fetch that returns at least this many orders leaves paging open: 60
        /// returned means more may exist, while 45 returned means the list is complete.
        /// </summary>
        private int _currentLimit = 60;

        /// <summary>
        /// Count of one. InitializeData, Search and LoadMore each wait on it before touching the
        /// offset, the paging flag and ItemsSource, and release it afterwards, so a reload and a
        /// page fetch never interleave.
        /// </summary>
        private readonly SemaphoreSlim _blocker = new SemaphoreSlim(1);
        /// <summary>
        /// True while another page may exist; LoadMore does nothing when it is false. History
        /// search clears it because its results are not paged.
        /// </summary>
        private bool _canLoadMore;
        /// <summary>
        /// Set once a query of three or more characters is searched. While it is true, LoadMore
        /// pages search results and changing IsMyOrders does not reload the day's list.
        /// </summary>
        private bool _isSearch;
        private DepartmentPayUtilView _currentDepartment;
        private DateTime _selectedDate;
        private TestRoomFinancialInfoView _financialInfoView;
        private OrderCollection _itemsSource;
        private bool _isLoading;
        private bool _isMoreLoading;
        private bool _searchInHistory = false;
        private bool _isMyOrders = true;
        private string _searchText;
        private MvxCommand _loadMore;
        private MvxAsyncCommand<OrderPOCO> _selectionChangedCommand;
        private MvxAsyncCommand _newOrderCommand;
        private MvxAsyncCommand _clearSearchCommand;
        #endregion

        #region Properties

        public bool IsMyOrders
        {
            get => _isMyOrders;
            set
            {
                SetProperty(ref _isMyOrders, value);
                // In search mode the list holds search results, so the new filter is only stored.
                // It takes effect at the next day reload.
                if (_isSearch)
                    return;
                InitializeData();
            }
        }

        public DepartmentPayUtilView CurrentDepartment
        {
            get => _currentDepartment;
            set => SetProperty(ref _currentDepartment, value);
        }

        public DateTime SelectedDate
        {
            get => _selectedDate;
            set
            {
                SetProperty(ref _selectedDate, value);
                // Every assignment reloads the list, including the one made in Initialize.
                InitializeData();
            }
        }

        public TestRoomFinancialInfoView FinancialInfoView
        {
            get => _financialInfoView;
            set => SetProperty(ref _financialInfoView, value);
        }

        public OrderCollection ItemsSource
        {
            get => _itemsSource;
            set => SetProperty(ref _itemsSource, value);
        }

        public bool IsLoading
        {
            get => _isLoading;
            set => SetProperty(ref _isLoading, value);
        }

        public bool IsMoreLoading
        {
            get => _isMoreLoading;
            set => SetProperty(ref _isMoreLoading, value);
        }

        public bool SearchInHistory
        {
            get => _searchInHistory;
            set => SetProperty(ref _searchInHistory, value);
        }

        public string SearchText
        {
            get => _searchText;
            set
            {
                // Search runs before the value is stored and ignores queries shorter than three
                // characters, so the first two typed characters leave the current list in place.
                Search(value);
                // Null or empty text leaves search mode and reloads the day's orders.
                if (string.IsNullOrEmpty(value))
                {
                    _isSearch = false;
                    InitializeData();
                }
                SetProperty(ref _searchText, value);
            }
        }

        /// <summary>
        /// Fetches the next page and merges it into ItemsSource through HandleRange. The semaphore
        /// is taken before the paging flag is read, so a request that arrives during a reload waits
        /// and then sees the flag that the reload set.
        /// </summary>
        public MvxCommand LoadMore => _loadMore ?? (_loadMore = new MvxCommand(async () =>
        {
            await _blocker.WaitAsync().ConfigureAwait(false);
            IsMoreLoading = true;
            await ServerCommandWrapperService.ServerCommandWrapperParallelWithoutNotify(async () =>
            {
                if (!_canLoadMore)
                {
                    return;
                }
                List<OrderView> newOrders;
                //если поиск, то качаем новые по поиску, иначе обычные заказы
                if (!_isSearch)
                {
                    newOrders = await _orderCacheService.GetOrders(SelectedDate, IsMyOrders);
                }
                else
                {
                    // Search paging passes the running limit and offset. The first page comes from
                    // Search, so the first call here asks for offset 60.
                    newOrders = await _orderCacheService.SearchOrders(SearchText, _currentLimit, _currentOffset);
                }
                _currentOffset += _currentLimit;
                ItemsSource.HandleRange(newOrders);
                // A page shorter than the limit ends paging.
                _canLoadMore = newOrders.Count >= _currentLimit;
            });
            IsMoreLoading = false;
            _blocker.Release();
        }));

        /// <summary>
        /// Opens the order screen in update mode for the tapped order's Id.
        /// </summary>
        public IMvxAsyncCommand<OrderPOCO> SelectionChangedCommand => _selectionChangedCommand ?? (_selectionChangedCommand = new MvxAsyncCommand<OrderPOCO>(
            async (item) =>
            {
                await NavigationService.Navigate<OrderViewModel, ViewModelParameter>(new ViewModelParameter(new ViewModelOperationParameter
                {
                    Operation = Operation.Update,
                    Id = item.Id
                }));
            }));

        /// <summary>
        /// Opens the order screen in create mode with no Id.
        /// </summary>
        public IMvxAsyncCommand NewOrderCommand => _newOrderCommand ?? (_newOrderCommand = new MvxAsyncCommand(
            async () =>
            {
                await NavigationService.Navigate<OrderViewModel, ViewModelParameter>(new ViewModelParameter(new ViewModelOperationParameter
                {
                    Operation = Operation.Create
                }));
            }));

        public IMvxAsyncCommand ClearSearchCommand => _clearSearchCommand ?? (_clearSearchCommand = new MvxAsyncCommand(
            async () =>
            {
                // The SearchText setter already leaves search mode and starts a reload for empty
                // text. The explicit call below starts another reload, which waits on the
                // semaphore.
                SearchText = string.Empty;
                _isSearch = false;
                InitializeData();
            }));
        #endregion

        #region Constructor

        public TestRoomViewModel(INotificationHubService notificationHubService,
                                 IOrderCacheService orderCacheService,
                                 IOrdersSearchService ordersSearchService,
                                 ICompanyCacheService companyCacheService,
                                 IProfileService profileService,
                                 IUnisystemFrService unisystemFrService,
                                 IDutyOperationService dutyOperationService,
                                 IDepartmentObserverService departmentObserverService,
                                 INetworkAccessibilityService networkAccessibilityService,
                                 ISynchronizeService synchronizeService,
                                 IPlatformService platformService)
            : base(notificationHubService, platformService, networkAccessibilityService)
        {
            _notificationHubService = notificationHubService;
            _orderCacheService = orderCacheService;
            _ordersSearchService = ordersSearchService;
            _companyCacheService = companyCacheService;
            _profileService = profileService;
            _unisystemFrService = unisystemFrService;
            _dutyOperationService = dutyOperationService;
            _departmentObserverService = departmentObserverService;
            _synchronizeService = synchronizeService;

            // OnDestroy removes these handlers; until then the hub and the observer hold
            // references to this view model and keep calling it.
            _notificationHubService.OnOrdersChanged += OrdersChanged;
            _notificationHubService.OnOrdersDeleted += OrderDeleted;
            _departmentObserverService.DepartmentUpdated += DepartmentsUpdated;

            // Each message carries the order that its action applies to; the subscription tokens
            // are kept in the base Subscriptions collection.
            Subscriptions.Add(Messenger.Subscribe<RemoveOrderMessage>(msg => { RemoveOrderSubscription(msg.Order); }));
            Subscriptions.Add(Messenger.Subscribe<RefundOrderMessage>(msg => { RefundOrderSubscription(msg.Order); }));
            Subscriptions.Add(Messenger.Subscribe<RepeatOrderMessage>(msg => { RepeatOrderSubscription(msg.Order); }));
            Subscriptions.Add(Messenger.Subscribe<PrintReceiptAgainMessage>(msg => { PrintReceiptAgain(msg.Order); }));
        }

        private void DepartmentsUpdated(object sender, EventArgs e)
        {
            // Takes the first department view, or null when the list is empty or null.
            CurrentDepartment = _departmentObserverService.DepartmentViews?.FirstOrDefault();
        }

        protected override void RefreshLocale()
        {
            base.RefreshLocale();

            // SyncStatus is raised again so bindings reread it, and each loaded order rebuilds its
            // own localized text.
            RaisePropertyChanged(() => SyncStatus);

            if (ItemsSource != null)
            {
                foreach (var item in ItemsSource)
                {
                    item.UpdateLocale();
                }
            }
        }

        /// <summary>
        /// Refuses saved orders, repeat-type orders and bank-paid orders, each with its own alert.
        /// It then asks for confirmation, loads the order's service lines and passes them with the
        /// payment type to PrintOrderOnFr, all inside the busy wrapper.
        /// </summary>
        private async void PrintReceiptAgain(OrderPOCO order)
        {
            await ServerCommandWrapperService.ServerCommandWrapperWithBusy(async () =>
            {
                if (order.Status == OrderStatuses.SavedOrder)
                {
                    await AsyncAlertFromResources("CantPrintReceiptForSavedOrder");
                    return;
                }

                if (order.OrderType == OrderTypes.Repeat)
                {
                    await AsyncAlertFromResources("CantPrintReceiptForOrderRepeat");
                    return;
                }
                // The stored order is read by Id to get its PaymentId, which selects the payment
                // whose type is checked and printed.
                var winOrder = await _orderCacheService.GetOrder(order.Id);
                var payment = await Mvx.Resolve<IPaymentCacheService>().GetPayment(winOrder.PaymentId);
                if (payment.Type == PaymentType.Bank)
                {
                    await AsyncAlertFromResources("CantPrintReceiptCauseBankPaymentType");
                    return;
                }

                var confirmation = await UserInteractionService.ConfirmAsync(GetText("PrintReceiptAgainAlertString"));
                if (!confirmation) return;
                var serviceItems = (await Mvx.Resolve<IOrderServiceCacheService>().GetAllOrderServices(winOrder.Id)).Select(x => new OrderServicePOCO(x));
                // A department without a tax type is printed with tax type 0.
                var frResult = _unisystemFrService.PrintOrderOnFr(serviceItems, payment.Type, CurrentDepartment.TaxType ?? 0);
            });
        }

        /// <summary>
        /// The checks run in order and the first match shows its alert and stops: saved,
        /// barcode-fix, sell-type, repeat-type, then fully refunded. Only an order that passes all
        /// five opens the repeat screen, in create mode with the source order's Id.
        /// </summary>
        private async void RepeatOrderSubscription(OrderPOCO order)
        {
            if (order.Status == OrderStatuses.SavedOrder)
            {
                await AsyncAlertFromResources("CantRepeatSavedOrder");
                return;
            }

            if (order.Status == OrderStatuses.BarcodeFix)
            {
                await AsyncAlertFromResources("CantRepeatBarcodeFixOrder");
                return;
            }

            if (order.OrderType == OrderTypes.Sell)
            {
                await AsyncAlertFromResources(string.Format(GetText("CantRepeatOrderSellTypeString"), order.Barcode));
                return;
            }

            if (order.OrderType == OrderTypes.Repeat)
            {
                await AsyncAlertFromResources(string.Format(GetText("CantRepeatOrderRepeatString"), order.Barcode));
                return;
            }

            if (order.RefundType == OrderRefundType.Full)
            {
                await AsyncAlertFromResources(string.Format(GetText("CantRepeatRefundedOrderString"), order.Barcode));
                return;
            }

            await NavigationService.Navigate<OrderRepeatViewModel, ViewModelParameter>(new ViewModelParameter(new ViewModelOperationParameter
            {
                Id = order.Id,
                Operation = Operation.Create
            }));
        }

        /// <summary>
        /// Uses the same guards as repeating, minus the sell-type check, so a sell order that
        /// passes the rest can be refunded. A passing order opens the refund screen in create mode
        /// for its Id.
        /// </summary>
        private async void RefundOrderSubscription(OrderPOCO order)
        {
            if (order.Status == OrderStatuses.SavedOrder)
            {
                await AsyncAlertFromResources("CantRefundSavedOrder");
                return;
            }

            if (order.Status == OrderStatuses.BarcodeFix)
            {
                await AsyncAlertFromResources("CantRefundBarcodeFixOrder");
                return;
            }

            if (order.OrderType == OrderTypes.Repeat)
            {
                await AsyncAlertFromResources(string.Format(GetText("CantRefundOrderRepeatString"), order.Barcode));
                return;
            }

            if (order.RefundType == OrderRefundType.Full)
            {
                await AsyncAlertFromResources(string.Format(GetText("CantRefundRefundedOrderString"), order.Barcode));
                return;
            }

            await NavigationService.Navigate<OrderRefundViewModel, ViewModelParameter>(new ViewModelParameter(new ViewModelOperationParameter
            {
                Id = order.Id,
                Operation = Operation.Create
            }));
        }

        private void RemoveOrderSubscription(OrderPOCO order)
        {
        }

        /// <summary>
        /// Merges pushed orders into the visible list when they fall on the selected day and, with
        /// IsMyOrders on, were created by the current profile.
        /// </summary>
        private void OrdersChanged(object sender, IEnumerable<OrderView> orders)
        {
            if (orders == null || !orders.Any()) return;

            // Both bounds are inclusive and are compared as UTC milliseconds, so with SelectedDate
            // at midnight, an order executing exactly at the next midnight also passes.
            var newOrders = orders.Where(o => o.ExecutionDateTime >= DateConvertor.DateTimeInUtcMilliseconds(SelectedDate)
                                              && o.ExecutionDateTime <=
                                              DateConvertor.DateTimeInUtcMilliseconds(SelectedDate.AddDays(1)));

            if (IsMyOrders)
            {
                // The filter compares each order's CreatorId with the current profile's Id.
                newOrders = newOrders.Where(x => x.CreatorId == _profileService.Profile.Id);
            }

            // Financial info is refreshed only when at least one order passed the filters.
            if (!newOrders.Any()) return;
            ItemsSource?.HandleRange(newOrders);
            GetFinancialInfo();
        }

        /// <summary>
        /// Removes pushed deletions by id. Nothing happens before the first load has created the
        /// collection.
        /// </summary>
        private void OrderDeleted(object sender, IEnumerable<string> orderIds)
        {
            if (orderIds == null || !orderIds.Any())
                return;

            ItemsSource?.Remove(orderIds);
        }

        public override async Task Initialize()
        {
            // The setter starts a first load. The explicit InitializeData call below starts a
            // second one after Subscribe, and the semaphore runs them one after the other.
            SelectedDate = DateTime.Today;
            InitTitle();
            // Login and device sync run in the background and are not awaited, so the list loads
            // without waiting for them. Sync runs only when login reports success.
            Task.Run(() =>
            {
                ServerCommandWrapperService.ServerCommandWrapperParallel(async () =>
                {
                    var isAuth = await Mvx.Resolve<IApplicationTokenCoreService>().Login().ConfigureAwait(false);
                    if (isAuth)
                        await _synchronizeService.SynchronizeDevice();
                });
            });
            _departmentObserverService.Subscribe();
            InitializeData();
            await base.Initialize();
        }

        /// <summary>
        /// Checks the 24-hour limit first. The 23-hour limit is checked only when the 24-hour check
        /// succeeds but does not report a broken duty with code Ok. In either case a confirmed
        /// prompt runs ExecuteZReport and then closes the duty for the user's first department id,
        /// or null when there is none. When the 24-hour check itself fails, nothing happens.
        /// </summary>
        public async void CheckDuty()
        {
            var z24Report = _unisystemFrService.CheckIfDutyGreaterThan24Hours();
            if (z24Report.OperationSucceed)
            {
                if (z24Report.Result.DutyBroken &&
                    z24Report.Result.ResultCode == FrErrorCode.Ok)
                {
                    var isExecute =
                        await
                            UserInteractionService.ConfirmAsync(GetText("DutyMoreThan24HoursMakeZReportString"));
                    if (isExecute)
                    {
                        _unisystemFrService.ExecuteZReport();
                        var dutyIsClose =
                            await _dutyOperationService.CloseDuty(_profileService.UserDepartmentIds?.FirstOrDefault());
                    }
                }
                else
                {
                    var z23Report = _unisystemFrService.CheckIfDutyGreaterThan23Hours();
                    if (z23Report.OperationSucceed)
                    {
                        if (z23Report.Result.DutyBroken &&
                            z23Report.Result.ResultCode == FrErrorCode.Ok)
                        {
                            var isExecute =
                                await
                                    UserInteractionService.ConfirmAsync(GetText("DutyMoreThan23HoursMakeZReportString"));
                            if (isExecute)
                            {
                                _unisystemFrService.ExecuteZReport();
                                await
                                    _dutyOperationService.CloseDuty(_profileService.UserDepartmentIds?.FirstOrDefault());
                            }
                        }
                    }
                }
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Sets the title to last name, name and paternal name. When the first company has a
        /// non-empty name, that name and a dash come first. With no profile the title stays
        /// unchanged.
        /// </summary>
        private async void InitTitle()
        {
            await Task.Run(() =>
            {
                ServerCommandWrapperService.ServerCommandWrapperParallel(async () =>
                {
                    var companies = await _companyCacheService.GetCompanies();
                    var companyName = companies.FirstOrDefault()?.Name;
                    var profile = _profileService.Profile;
                    if (profile == null) return;
                    if (string.IsNullOrEmpty(companyName))
                    {
                        Title = $"{profile.LastName} {profile.Name} {profile.PaternalName}";
                    }
                    else
                    {
                        Title = $"{companyName} - {profile.LastName} {profile.Name} {profile.PaternalName}";
                    }
                });
            });
        }

        /// <summary>
        /// Refreshes the department and the financial info. Then, holding the semaphore, it reloads
        /// the first page of the selected day's orders and replaces ItemsSource with a new
        /// collection ordered by OrderComparer.
        /// </summary>
        private async void InitializeData()
        {
            await Task.Run(async () =>
            {
                CurrentDepartment = _departmentObserverService.DepartmentViews?.FirstOrDefault();
                GetFinancialInfo();
                // The department and financial info above run before the wait, so they refresh
                // even while another load holds the semaphore.
                await _blocker.WaitAsync().ConfigureAwait(false);
                IsLoading = true;
                await ServerCommandWrapperService.ServerCommandWrapperParallel(async () =>
                {
                    // Paging restarts here: the offset is 0 for this fetch and 60 after it.
                    _currentOffset = 0;
                    var orders = await _orderCacheService.GetOrders(SelectedDate, IsMyOrders);
                    _currentOffset += _currentLimit;
                    ItemsSource = new OrderCollection(orders, OrderComparer.Instance);
                    _canLoadMore = orders.Count >= _currentLimit;
                });
                IsLoading = false;
                _blocker.Release();
            });
        }

        /// <summary>
        /// Runs outside the semaphore, so it can finish before or after the order list. It reads
        /// the backing date field and the current IsMyOrders value at the time of the call.
        /// </summary>
        private async void GetFinancialInfo()
        {
            await ServerCommandWrapperService.ServerCommandWrapperParallel(async () =>
            {
                FinancialInfoView = await _orderCacheService.GetTestroomFinancialInfo(_selectedDate, IsMyOrders);
            });
        }

        private async void Search(string query)
        {
            // Null and queries under three characters return before any state changes.
            if (query == null || query.Length < 3)
                return;
            _isSearch = true;
            // Set before the wait; the branch below overwrites it.
            _canLoadMore = true;
            await _blocker.WaitAsync().ConfigureAwait(false);
            IsLoading = true;
            if (SearchInHistory)
            {
                // History results come as one set without paging, so LoadMore is switched off for
                // them.
                _canLoadMore = false;
                await TrySearchInHistory(query);
            }
            else
            {
                await ServerCommandWrapperService.ServerCommandWrapperParallel(async () =>
                {
                    // The first page of local search results replaces the list, and LoadMore
                    // continues from offset 60.
                    _currentOffset = 0;
                    var orders =
                        await
                            _orderCacheService.SearchOrders(query, _currentLimit, _currentOffset);
                    _currentOffset += _currentLimit;
                    ItemsSource = new OrderCollection(orders, OrderComparer.Instance); ;
                    _canLoadMore = orders.Count >= _currentLimit;
                });
            }
            IsLoading = false;
            _blocker.Release();
        }

        private async Task TrySearchInHistory(string query)
        {
            await ServerCommandWrapperService.ServerCommandWrapperWithBusy(async () =>
            {
                // History search needs at least five characters. A three- or four-character query
                // with SearchInHistory on leaves the list as it was, with paging off.
                if (query.Length < 5)
                    return;
                var result = await _ordersSearchService.TrySearchInHistory(query);
                // A failed lookup shows an alert and keeps the current list.
                if (!result.OperationSucceeded)
                {
                    await AsyncAlertFromResources("FetchOrderError");
                    return;
                }

                ItemsSource = new OrderCollection(result.Result, OrderComparer.Instance); ;
            });
        }

        /// <summary>
        /// Undoes the constructor's event subscriptions and the department observer Subscribe call
        /// made in Initialize.
        /// </summary>
        public override void OnDestroy()
        {
            base.OnDestroy();

            _notificationHubService.OnOrdersChanged -= OrdersChanged;
            _notificationHubService.OnOrdersDeleted -= OrderDeleted;
            _departmentObserverService.DepartmentUpdated -= DepartmentsUpdated;
            _departmentObserverService.Unsubscribe();
        }
        #endregion
    }
}
