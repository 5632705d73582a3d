/*
 * Drives the order editing screen. Prepare builds the OrderCompletionPOCO from the navigation
 * parameter and records the operation. Initialize then loads, in the background, the department,
 * discounts, creator name, edit permissions and the first page of available services. The service
 * list is paged through a shared offset and limit and switched between plain listing and text
 * search by _isSearch; the _blocker semaphore makes loading, searching and LoadMore take turns.
 * ProceedOrderCommand picks one of three server operations from the order status and user role,
 * while save, print and agreement commands pass the same POCO to other paths.
 */
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using MvvmCross.Plugins.Messenger;
using welbeTra.Core.Common.Enums;
using welbeTra.Core.Common.Extensions;
using welbeTra.Core.Common.Models;
using welbeTra.Core.Common.Models.Messages;
using welbeTra.Core.Helpers;
using welbeTra.Core.Resources;
using welbeTra.Core.Units.Departments.Services.Abstractions;
using welbeTra.Core.Units.Departments.Enums;
using welbeTra.Core.Units.Discounts.DbViews;
using welbeTra.Core.Units.Discounts.Services.Abstractions;
using welbeTra.Core.Units.Fr.Services.Abstractions;
using welbeTra.Core.Units.Orders.Enums;
using welbeTra.Core.Units.Orders.Mappers;
using welbeTra.Core.Units.Orders.Models;
using welbeTra.Core.Units.Orders.Services.Abstractions;
using welbeTra.Core.Units.Payments.Entities;
using welbeTra.Core.Units.Payments.Models;
using welbeTra.Core.Units.Permissions.Abstractions;
using welbeTra.Core.Units.Profile.Abstractions;
using welbeTra.Core.Units.Services.DbViews;
using welbeTra.Core.Units.Services.Services.Abstractions;
using welbeTra.Core.Units.Users.Enums;
using welbeTra.Core.Units.Users.Services.Abstractions;
using welbeTra.Core.ViewModels.Abstract;
using welbeTra.Core.ViewModels.Orders.ViewModelUnits;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace welbeTra.Core.ViewModels.Orders
{
    /// <summary>
    /// The order data that every command reads and changes lives on OrderPoco; this class adds only
    /// list, search, loading and display state around it.
    /// </summary>
    public class OrderViewModel : BaseViewModel
    {
        private readonly IOrderCacheService _orderCacheService;
        private readonly IOrderOperationService _orderOperationService;
        private readonly IProfileService _profileService;
        private readonly IWebAccessCodeService _webAccessCodeService;
        private readonly IUnisystemFrService _unisystemFrService;
        private readonly IDepartmentServiceInfoCacheService _departmentServiceInfoCacheService;
        private readonly IDepartmentCacheService _departmentCacheService;
        private readonly IDepartmentObserverService _departmentObserverService;
        private readonly IDiscountCacheService _discountCacheService;
        private readonly IBarcodeSaverService _barcodeSaverService;
        private readonly IUserCacheService _userCacheService;

        public OrderViewModel(
           IOrderCacheService orderCacheService,
           IOrderOperationService orderOperationService,
           IProfileService profileService,
           IWebAccessCodeService webAccessCodeService,
           IUnisystemFrService unisystemFrService,
           IDepartmentServiceInfoCacheService departmentServiceInfoCacheService,
           IDepartmentCacheService departmentCacheService,
           IDepartmentObserverService departmentObserverService,
           IDiscountCacheService discountCacheService,
           IBarcodeSaverService barcodeSaverService,
           IUserCacheService userCacheService)
        {
            _orderCacheService = orderCacheService;
            _orderOperationService = orderOperationService;
            _profileService = profileService;
            _webAccessCodeService = webAccessCodeService;
            _unisystemFrService = unisystemFrService;
            _departmentServiceInfoCacheService = departmentServiceInfoCacheService;
            _departmentCacheService = departmentCacheService;
            _departmentObserverService = departmentObserverService;
            _discountCacheService = discountCacheService;
            _barcodeSaverService = barcodeSaverService;
            _userCacheService = userCacheService;

            // Any RemoveOrderServiceMessage published through the messenger removes that service
            // line from the current OrderPoco; the token is kept in Subscriptions with the base
            // class's other subscriptions.
            Subscriptions.Add(Messenger.Subscribe<RemoveOrderServiceMessage>(msg =>
                RemoveOrderService(msg.OrderService)));
        }

        protected override void RefreshLocale()
        {
            Title = GetText("OrderTitle");
            base.RefreshLocale();
        }

        private void RemoveOrderService(OrderServicePOCO orderService)
        {
            OrderPoco.RemoveOrderService(orderService);
        }

        /// <summary>
        /// InitData is started without being awaited, so Initialize returns at once and the bound
        /// properties fill in later as the background work sets them.
        /// </summary>
        public override async Task Initialize()
        {
            InitData();
        }

        #region Init methods

        /// <summary>
        /// Runs the whole load on a worker task. The steps are ordered because later ones read what
        /// earlier ones wrote: DepartmentId after Initialize, DiscountsItemsSource before the saved
        /// discount is matched, and the status before the permission is built.
        /// </summary>
        private async void InitData()
        {
            await Task.Run(async () =>
            {
                // Takes the first department id from the profile, or the default value when the
                // profile lists none.
                var departmentId = _profileService.UserDepartmentIds.FirstOrDefault();
                await OrderPoco.Initialize(departmentId);

                // New orders and saved orders take the barcode from _barcodeSaverService; orders
                // in any other status keep the barcode they came with.
                if (_operation == Operation.Create || OrderPoco.Status == OrderStatuses.SavedOrder)
                    OrderPoco.Barcode = _barcodeSaverService.GetActualBarcode();

                // Discounts must be loaded before the next step, because the stored DiscountId is
                // looked up in DiscountsItemsSource.
                await ServerCommandWrapperService.ServerCommandWrapperWithBusy(InitDiscounts);

                // If no loaded discount has that id, SelectedDiscount becomes null.
                if (!string.IsNullOrEmpty(OrderPoco.DiscountId))
                    OrderPoco.SelectedDiscount = OrderPoco.DiscountsItemsSource.FirstOrDefault(x => x.Id == OrderPoco.DiscountId);

                var dep = await _departmentCacheService.GetDepartment(OrderPoco.DepartmentId);
                // A department the cache cannot find leaves DepartmentName null.
                DepartmentName = dep?.Name;

                if (_operation == Operation.Create)
                {
                    var userProfile = _profileService.Profile;
                    // Builds "LastName Name PaternalName" with single spaces; with no profile
                    // every part is empty and the result is two spaces.
                    UserFullName = $"{userProfile?.LastName} {userProfile?.Name} {userProfile?.PaternalName}";
                }
                else
                {
                    UserFullName = OrderPoco.CreatorFullName;
                }

                // Starts loading the first page of services without awaiting it, so the permission
                // setup below runs alongside that load.
                InitializeServices();

                var role = Mvx.Resolve<IPermissionService>().Role;

                // Reuses the order's permission object when it has one, but status and role are
                // always overwritten here; ProceedOrderCommand branches on exactly these two
                // values.
                var editOrderPermission = OrderPoco.EditOrderPermission ?? new EditOrderPermission();
                editOrderPermission.OrderStatus = OrderPoco.Status;
                editOrderPermission.UserRole = role;
                OrderPoco.EditOrderPermission = editOrderPermission;
            });
        }

        /// <summary>
        /// Loads the discounts valid for the order's department at the current local time and
        /// replaces the whole discount collection.
        /// </summary>
        private async Task InitDiscounts()
        {
            var discounts = await _discountCacheService
                .GetDiscountsForOrder(OrderPoco.DepartmentId, DateTime.Now.ToLocalTime());

            OrderPoco.DiscountsItemsSource = new MvxObservableCollection<OrderDiscountView>(discounts);
        }

        /// <summary>
        /// Resets the service list to the first unfiltered page. It is called from InitData and
        /// ClearSearchCommand, and IsLoading is true while it runs.
        /// </summary>
        private async void InitializeServices()
        {
            await Task.Run(async () =>
            {
                // Waits for any running search or LoadMore to finish, so two loaders never move
                // _currentOffset at the same time.
                await _blocker.WaitAsync().ConfigureAwait(false);

                IsLoading = true;

                await ServerCommandWrapperService.ServerCommandWrapperParallel(CollectionServices);

                IsLoading = false;
                _blocker.Release();
            });
        }

        #endregion

        #region Bindable properties

        private string _departmentName;
        public string DepartmentName
        {
            get => _departmentName;
            set => SetProperty(ref _departmentName, value);
        }

        private string _userFullName;
        public string UserFullName
        {
            get => _userFullName;
            set => SetProperty(ref _userFullName, value);
        }

        private bool _canProceedOrder;
        public bool CanProceedOrder
        {
            get => _canProceedOrder;
            set => SetProperty(ref _canProceedOrder, value);
        }

        #endregion

        #region Navigation

        private Operation _operation;
        /// <summary>
        /// Called before Initialize; the stored operation decides in InitData whether the barcode
        /// is replaced and whose name is shown as creator.
        /// </summary>
        public override void Prepare(ViewModelParameter parameter)
        {
            var viewModelParameter = parameter.Deserialize<ViewModelOperationParameter>();
            _operation = viewModelParameter.Operation;

            OrderPoco = new OrderCompletionPOCO(viewModelParameter);
        }

        #endregion

        #region OrderPoco

        /// <summary>
        /// Separate from IsLoading: only LoadMore sets it, while first-page loads and searches set
        /// IsLoading.
        /// </summary>
        private bool _isMoreLoading;
        public bool IsMoreLoading
        {
            get => _isMoreLoading;
            set => SetProperty(ref _isMoreLoading, value);
        }

        private OrderCompletionPOCO _orderPoco;
        public OrderCompletionPOCO OrderPoco
        {
            get => _orderPoco;
            set => SetProperty(ref _orderPoco, value);
        }

        #endregion

        #region Available services

        private MvxObservableCollection<DepartmentOrderServiceMaterialView> _itemsSource;
        public MvxObservableCollection<DepartmentOrderServiceMaterialView> ItemsSource
        {
            get => _itemsSource;
            set => SetProperty(ref _itemsSource, value);
        }


        private MvxCommand _searchServicesCommand;
        /// <summary>
        /// Reruns Search with the current text, so the same three-character minimum applies.
        /// </summary>
        public IMvxCommand SearchServicesCommand => _searchServicesCommand ??
            (_searchServicesCommand = new MvxCommand(() => Search(SearchText)));


        private MvxAsyncCommand<DepartmentOrderServiceMaterialView> _servicePickUpDoubleClickCommand;
        public IMvxAsyncCommand<DepartmentOrderServiceMaterialView> ServicePickUpDoubleClickCommand =>
           _servicePickUpDoubleClickCommand ?? (_servicePickUpDoubleClickCommand = new MvxAsyncCommand<DepartmentOrderServiceMaterialView>(async item =>
           {
               await OrderPoco.AddServiceToOrder(item);
           }));

        private MvxAsyncCommand _printOrderCommand;
        /// <summary>
        /// Printing requires a patient, and a comment when any service line has Questions set. It
        /// does not change the order status; it passes the patient, doctor, barcode, dates,
        /// department, web code and the service lines mapped to PrintOrderServiceView.
        /// </summary>
        public IMvxAsyncCommand PrintOrderCommand =>
            _printOrderCommand ?? (_printOrderCommand = new MvxAsyncCommand(async () =>
            {
                if (OrderPoco.SelectedPatient == null)
                {
                    await AsyncAlertFromResources("SelectPatientPleaseString");
                    return;
                }

                // Questions is a per-line flag; one flagged line is enough to make a comment
                // required.
                var hasServicesWithQuestions =
                    OrderPoco.OrderServiceItemsSource.FirstOrDefault(x => x.Questions) != null;

                if (hasServicesWithQuestions && string.IsNullOrEmpty(OrderPoco.Comment))
                {
                    await UserInteractionService.AlertAsync(GetText("AddCommentToOrderString"), okText: "OK");
                    return;
                }

                // The web code is generated from the barcode only once and stored on the POCO, so
                // a later proceed reuses the same code.
                if (string.IsNullOrEmpty(OrderPoco.WebCode))
                    OrderPoco.WebCode = _webAccessCodeService.GetWebAccessCode(OrderPoco.Barcode);

                await NavigationService.Navigate<PrintOrderViewModel, ViewModelParameter>(
                    new ViewModelParameter(new PrintOrderViewModelParameter(OrderPoco.SelectedPatient.Id, OrderPoco.SelectedDoctor?.Id,
                       OrderPoco.Barcode, OrderPoco.CreationDateTime, OrderPoco.TotalWorkingDays, OrderPoco.DepartmentId, OrderPoco.WebCode,
                        OrderPoco.OrderServiceItemsSource.Select(x => new PrintOrderServiceView(x)))));
            }));

        private MvxAsyncCommand _printAgreementCommand;
        /// <summary>
        /// The agreement needs only a selected patient; no comment or barcode checks run here.
        /// </summary>
        public IMvxAsyncCommand PrintAgreementCommand =>
            _printAgreementCommand ?? (_printAgreementCommand = new MvxAsyncCommand(async () =>
            {
                if (OrderPoco.SelectedPatient == null)
                {
                    await AsyncAlertFromResources("SelectPatientPleaseString");
                    return;
                }

                await NavigationService.Navigate<PrintAgreementViewModel, ViewModelParameter>(
                    new ViewModelParameter(new AgreementViewModelParameter(OrderPoco.SelectedPatient.Id,OrderPoco.CreationDateTime,
                        OrderPoco.OrderServiceItemsSource.Select(x => new PrintOrderServiceView(x)))));
            }));


        private MvxAsyncCommand _saveOrderCommand;
        /// <summary>
        /// Saves with no validation, filling the creator from the current profile only when the
        /// order has none, and closes the screen after the save.
        /// </summary>
        public IMvxAsyncCommand SaveOrderCommand =>
            _saveOrderCommand ?? (_saveOrderCommand = new MvxAsyncCommand(async () =>
            {
                if (string.IsNullOrEmpty(OrderPoco.CreatorId))
                    OrderPoco.CreatorId = Mvx.Resolve<IProfileService>().Profile.Id;

                await OrderPoco.SaveOrder();

                await NavigationService.Close(this);
            }));

        private MvxAsyncCommand _proceedOrderCommand;
        /// <summary>
        /// Chooses the operation by status and role: a nurse with SavedOrder or NewOrder proceeds
        /// the order, a nurse with BarcodeFix fixes the barcode, and any non-nurse changes the
        /// doctor whatever the status. A nurse with any other status, such as ProceededOrder, gets
        /// no action.
        /// </summary>
        public IMvxAsyncCommand ProceedOrderCommand =>
            _proceedOrderCommand ?? (_proceedOrderCommand = new MvxAsyncCommand(async () =>
            {
                if ((OrderPoco.EditOrderPermission.OrderStatus == OrderStatuses.SavedOrder
                     || OrderPoco.EditOrderPermission.OrderStatus == OrderStatuses.NewOrder)
                    && OrderPoco.EditOrderPermission.UserRole == RoleEnum.Nurse)
                {
                    await ProceedOrder();
                }
                else if (OrderPoco.EditOrderPermission.OrderStatus == OrderStatuses.BarcodeFix
                         && OrderPoco.EditOrderPermission.UserRole == RoleEnum.Nurse)
                {
                    await FixOrderBarcode();
                }
                else if (OrderPoco.EditOrderPermission.UserRole != RoleEnum.Nurse)
                {
                    await ChangeOrderDoctor();
                }
            }));

        /// <summary>
        /// Runs the full order checks first; the fix is sent and the screen closed only when they
        /// pass, otherwise the screen stays open after the alert.
        /// </summary>
        private async Task FixOrderBarcode()
        {
            await ServerCommandWrapperService.ServerCommandWrapperWithBusy(async () =>
            {
                var isBarcodeValid = await CheckOrderBeforeProceed();

                if (isBarcodeValid)
                {
                    await _orderOperationService
                        .FixOrderBarcode(OrderPoco.CompletionPocoToEntity());

                    await NavigationService.Close(this);
                }
            });
        }

        /// <summary>
        /// Sends the doctor change with no validation and closes the screen once the server call
        /// returns.
        /// </summary>
        private async Task ChangeOrderDoctor()
        {
            await ServerCommandWrapperService.ServerCommandWrapperWithBusy(async () =>
            {
                await _orderOperationService
                   .ChangeOrderDoctor(OrderPoco.CompletionPocoToEntity());

                await NavigationService.Close(this);
            });
        }

        /// <summary>
        /// Runs the checks in order and stops at the first failure with its alert and a false
        /// result: barcode length, barcode lookup, discount number, patient, comment, unanswered
        /// questions (confirmable) and email format.
        /// </summary>
        private async Task<bool> CheckOrderBeforeProceed()
        {
            // Only 8- or 10-character barcodes pass: 12345678 and 1234567890 pass, while 1234567,
            // 123456789 and 12345678901 fail.
            if (OrderPoco.Barcode.ToString().Length < 8 || OrderPoco.Barcode.ToString().Length == 9 || OrderPoco.Barcode.ToString().Length > 10)
            {
                await AsyncAlertFromResources("EnterCorrectBarcodeString");
                return false;
            }

            if (OrderPoco.Barcode == default(long))
            {
                await AsyncAlertFromResources("EnterCorrectBarcodeString");
                return false;
            }

            // A false result from CheckIfBarcodeExist stops the check with the
            // barcode-already-exists message.
            var isBarcodeOk = await _orderCacheService.CheckIfBarcodeExist(OrderPoco.Barcode);

            if (!isBarcodeOk)
            {
                await AsyncAlertFromResources("BarcodeAlreadyExistString");
                return false;
            }

            // A selected discount also needs a non-blank discount number.
            if (OrderPoco.SelectedDiscount != null && string.IsNullOrWhiteSpace(OrderPoco.DiscountNumber))
            {
                await AsyncAlertFromResources("EnterDiscountNumberPleaseString");
                return false;
            }

            if (OrderPoco.SelectedPatient == null)
            {
                await AsyncAlertFromResources("SelectPatientPleaseString");
                return false;
            }

            if (OrderPoco.OrderServiceItemsSource.FirstOrDefault(x => x.Questions) != null &&
                string.IsNullOrEmpty(OrderPoco.Comment))
            {
                await UserInteractionService.AlertAsync(GetText("AddCommentToOrderString"), okText: "OK");
                return false;
            }

            // A null question list skips this check; info-only questions never need an answer.
            var unCheckedQuestion = OrderPoco
                .PreanalyticsQuestionsItemsSource?
                .FirstOrDefault(
                    x => !x.InfoOnly && string.IsNullOrEmpty(x.Answer));

            if (unCheckedQuestion != null)
            {
                // Unanswered questions do not block by themselves: the user can confirm to
                // continue, and choosing No ends the check with false.
                var isDecided = await UserInteractionService.ConfirmAsync(
                    Resources.Translator.GetText("Order.Questions.WithoutAnswers.Confirm"),
                    okText: Resources.Translator.GetText("YesButtonText"),
                    cancelText: Resources.Translator.GetText("NoButtonText"));

                if (!isDecided)
                    return false;
            }

            // Email is optional and is validated only when one is entered.
            if (!string.IsNullOrEmpty(OrderPoco.SelectedPatient.Email)
                && !OrderPoco.SelectedPatient.Email.IsValidEmail())
            {
                await AsyncAlertFromResources("Order.InvalidEmail.Error");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Validates the order, gets a payment, fills the remaining order fields, sends the order
        /// and, for non-bank payments, prints a receipt. All of this runs inside the busy wrapper,
        /// and every early return leaves the screen open.
        /// </summary>
        private async Task ProceedOrder()
        {
            await ServerCommandWrapperService.ServerCommandWrapperWithBusy(async () =>
            {
                // An order with no service lines cannot be proceeded.
                if (OrderPoco.OrderServiceItemsSource == null
                   || !OrderPoco.OrderServiceItemsSource.Any())
                {
                    await AsyncAlertFromResources("AddServicesToOrderString");
                    return;
                }

                // If the preanalytics data is still loading or failed, the user must confirm to go
                // on without it.
                if (OrderPoco.PreanalyticsLoadingState == PreanalyticsLoadingState.Loading
                    || OrderPoco.PreanalyticsLoadingState == PreanalyticsLoadingState.Error)
                {
                    var res = await UserInteractionService.ConfirmAsync(GetText("Order.PreanalyticsLoadConfirm"),
                       okText: GetText("YesButtonText"),
                       cancelText: GetText("NoButtonText"));

                    if (!res)
                        return;
                }

                // Only Service orders go through CheckOrderBeforeProceed; other order types go
                // straight to payment without the barcode or patient checks.
                if (OrderPoco.OrderType == OrderTypes.Service)
                {
                    var canProceed = await CheckOrderBeforeProceed();

                    if (!canProceed)
                        return;
                }

                // The payment screen returns its result; a null or undeserializable result means
                // no payment was made.
                var paymentResult = await NavigationService
                    .Navigate<PaymentTypeViewModel, ViewModelParameter, ViewModelResult>(
                        new ViewModelParameter(
                            new PaymentTypeViewModelParameter(OrderPoco.Amount)));

                var payment = paymentResult?.Deserialize<PaymentEntity>();
                // Returning here leaves the order untouched, because no field of OrderPoco is
                // written before this point.
                if (payment == null)
                    return;

                OrderPoco.PaymentId = payment.Id;

                // A new id is created only for an order without one, so a saved order keeps its
                // id.
                if (string.IsNullOrEmpty(OrderPoco.Id))
                    OrderPoco.Id = Guid.NewGuid().ToString();

                // The current user always becomes the responsible user, while the creator below is
                // filled only when empty, so a saved order keeps its original creator.
                var responsibleUserId = Mvx.Resolve<IProfileService>().Profile?.Id;
                OrderPoco.ResponsibleUserId = responsibleUserId;

                if (string.IsNullOrEmpty(OrderPoco.WebCode))
                    OrderPoco.WebCode = _webAccessCodeService.GetWebAccessCode(OrderPoco.Barcode);

                if (string.IsNullOrEmpty(OrderPoco.CreatorId))
                    OrderPoco.CreatorId = responsibleUserId;

                // Status and execution time are set before the entity is built, so the entity sent
                // to the server carries them.
                OrderPoco.Status = OrderStatuses.ProceededOrder;
                OrderPoco.ExecutionDateTime = DateConvertor.GetCurrentTimeInUtc;

                var orderEntity = OrderPoco.CompletionPocoToEntity();

                // Sends the entity together with a list of the service lines, the tubes, the
                // collected questions and the payment.
                await _orderOperationService.ProceedOrder(orderEntity,
                    OrderPoco.OrderServiceItemsSource.ToList(),
                    OrderPoco.PreanalyticsTubesItemsSource,
                    OrderPoco.GetQuestions(),
                    payment);

                // Bank payments skip PrintOrderOnFr; other payment types print with the tax type
                // of the first observed department, or the default TaxTypeEnum when there is none.
                if (payment.Type != PaymentType.Bank)
                {
                    var taxType = _departmentObserverService.DepartmentViews.FirstOrDefault()?.TaxType
                                  ?? default(TaxTypeEnum);

                    var frResult = _unisystemFrService.PrintOrderOnFr
                        (services: OrderPoco.OrderServiceItemsSource.ToList(),
                        paymentType: payment.Type, taxType: taxType);

                    // On failure the receipt is cancelled and an alert is shown using the text
                    // keyed by the result code followed by " FR ERROR". The order has already been
                    // sent, so the screen still closes afterwards.
                    if (!frResult.OperationSucceed)
                    {
                        _unisystemFrService.CancelReceiptOnFr();
                        await AsyncAlertFromResources(
                            GetText($"{frResult.Result.ResultCode} FR ERROR"));
                    }
                }

                // Sell orders do not update the stored last barcode; every other type records the
                // one just used.
                if (OrderPoco.OrderType != OrderTypes.Sell)
                    _barcodeSaverService.SetLastBarcode(OrderPoco.Barcode);

                await NavigationService.Close(this);
            });
        }


        #endregion

        #region Search methods

        private MvxCommand _loadMore;
        /// <summary>
        /// Appends the next page under the semaphore and shows IsMoreLoading instead of IsLoading;
        /// it uses the wrapper variant without notification.
        /// </summary>
        public MvxCommand LoadMore => _loadMore ??
           (_loadMore = new MvxCommand(async () =>
           {
               await _blocker.WaitAsync().ConfigureAwait(false);

               IsMoreLoading = true;

               await ServerCommandWrapperService.ServerCommandWrapperParallelWithoutNotify(LoadMoreServices);

               IsMoreLoading = false;
               _blocker.Release();
           }));

        private MvxAsyncCommand _clearSearchCommand;
        public IMvxAsyncCommand ClearSearchCommand
        {
            get
            {
                // Setting SearchText to empty calls Search, which returns at once because the text
                // is shorter than three characters. InitializeServices then reloads the first
                // page, and CollectionServices turns search mode off.
                return _clearSearchCommand ?? (_clearSearchCommand = new MvxAsyncCommand(async () =>
                {
                    SearchText = string.Empty;
                    InitializeServices();
                }));
            }
        }

        private string _searchText;
        public string SearchText
        {
            get => _searchText;
            // Search runs on every assignment, even when the new value equals the old one.
            set
            {
                SetProperty(ref _searchText, value);
                Search(value);
            }
        }


        private bool _isLoading;
        public bool IsLoading
        {
            get => _isLoading;
            set => SetProperty(ref _isLoading, value);
        }

        /// <summary>
        /// True while the last page came back full, meaning another page may exist.
        /// </summary>
        private bool _canLoadMore;
        /// <summary>
        /// Chooses whether LoadMoreServices repeats the plain listing or the stored search query.
        /// </summary>
        private bool _isSearch;
        /// <summary>
        /// Query of the last search, used by LoadMoreServices for the following pages.
        /// </summary>
        private string _searchQuery;

        /// <summary>
        /// Loads the first unfiltered page and replaces ItemsSource. With a limit of 60, 60 items
        /// leave the offset at 60 and allow more pages, while 45 items leave the offset at 60 and
        /// stop further loads.
        /// </summary>
        private async Task CollectionServices()
        {
            _isSearch = false;
            _currentOffset = 0;

            var services = await _departmentServiceInfoCacheService.
                GetAvaliableServicesForDepartmentOrder(
                OrderPoco.DepartmentId, _currentLimit, _currentOffset);
            _currentOffset += _currentLimit;

            ItemsSource = new MvxObservableCollection<DepartmentOrderServiceMaterialView>(services);

            _canLoadMore = services.Count >= _currentLimit;
        }

        /// <summary>
        /// Null queries and queries shorter than 3 characters are ignored and the current list
        /// stays.
        /// </summary>
        private async void Search(string query)
        {
            if (query == null || query.Length < 3)
                return;

            // Search mode stays on until the first page is reloaded without a query, so LoadMore
            // keeps using the search query until then.
            _isSearch = true;
            _searchQuery = query;
            _canLoadMore = true;

            // Waits behind any load already running before replacing the list.
            await _blocker.WaitAsync().ConfigureAwait(false);

            IsLoading = true;

            await ServerCommandWrapperService.ServerCommandWrapperParallel(async () =>
            {
                // Every new search starts again from the first page, dropping any earlier paging.
                _currentOffset = 0;
                var services = await _departmentServiceInfoCacheService
                    .SearchAvaliableServicesForDepartmentOrder(query, OrderPoco.DepartmentId, _currentLimit, _currentOffset);
                _currentOffset += _currentLimit;

                ItemsSource = new MvxObservableCollection<DepartmentOrderServiceMaterialView>(services);

                _canLoadMore = services.Count >= _currentLimit;
            });

            IsLoading = false;
            _blocker.Release();
        }

        /// <summary>
        /// Continues whichever query filled the list, from the current offset, and appends to the
        /// existing collection instead of replacing it. With the offset at 60 and a limit of 60 it
        /// requests the next 60 items and moves the offset to 120; a shorter page stops further
        /// loads.
        /// </summary>
        private async Task LoadMoreServices()
        {
            if (!_canLoadMore)
                return;

            List<DepartmentOrderServiceMaterialView> services;
            if (!_isSearch)
            {
                services = await _departmentServiceInfoCacheService
               .GetAvaliableServicesForDepartmentOrder(
               OrderPoco.DepartmentId, _currentLimit, _currentOffset);
            }
            else
            {
                services = await _departmentServiceInfoCacheService
               .SearchAvaliableServicesForDepartmentOrder(
               _searchQuery, OrderPoco.DepartmentId, _currentLimit, _currentOffset);
            }

            _currentOffset += _currentLimit;

            foreach (var service in services)
            {
                // Items are added one by one to the bound collection, so rows already shown stay
                // in place.
                ItemsSource.Add(service);
            }

            _canLoadMore = services.Count >= _currentLimit;
        }

        #endregion

        /// <summary>
        /// One permit, so at most one of the list loaders changes ItemsSource and the offset at a
        /// time.
        /// </summary>
        private readonly SemaphoreSlim _blocker = new SemaphoreSlim(1);
        /// <summary>
        /// Page size shared by listing, search and LoadMore; the offset moves forward by this
        /// amount after every page.
        /// </summary>
        private int _currentLimit = 60;
        private int _currentOffset;
    }
}
