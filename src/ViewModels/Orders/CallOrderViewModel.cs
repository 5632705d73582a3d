using welbeTra.Core.Common.Collections;
using welbeTra.Core.Common.Commands;
using welbeTra.Core.Common.Enums;
using welbeTra.Core.Common.Extensions;
using welbeTra.Core.Common.Interfaces;
using welbeTra.Core.Common.Models;
using welbeTra.Core.Common.Models.Messages;
using welbeTra.Core.Common.Models.ViewModelParameters;
using welbeTra.Core.Units.Addresses.Comparers;
using welbeTra.Core.Units.Addresses.DbViews;
using welbeTra.Core.Units.Addresses.Models;
using welbeTra.Core.Units.Addresses.Services.Abstractions;
using welbeTra.Core.Units.Callouts.DbViews;
using welbeTra.Core.Units.Callouts.Entities;
using welbeTra.Core.Units.Callouts.Enums;
using welbeTra.Core.Units.Callouts.Models;
using welbeTra.Core.Units.Callouts.Services.Abstractions;
using welbeTra.Core.Units.Cities.Collections;
using welbeTra.Core.Units.Cities.Models;
using welbeTra.Core.Units.Cities.Services.Abstractions;
using welbeTra.Core.Units.Companies.Entities;
using welbeTra.Core.Units.Companies.Services.Abstractions;
using welbeTra.Core.Units.Departments.Collections;
using welbeTra.Core.Units.Departments.DbViews;
using welbeTra.Core.Units.Departments.Extensions;
using welbeTra.Core.Units.Departments.Models;
using welbeTra.Core.Units.Departments.Services.Abstractions;
using welbeTra.Core.Units.Discounts.DbViews;
using welbeTra.Core.Units.Discounts.Services.Abstractions;
using welbeTra.Core.Units.Locations.Entities;
using welbeTra.Core.Units.Orders.Enums;
using welbeTra.Core.Units.Orders.Models;
using welbeTra.Core.Units.Orders.Services.Abstractions;
using welbeTra.Core.Units.Patients.DbViews;
using welbeTra.Core.Units.Permissions.Abstractions;
using welbeTra.Core.Units.Profile.Abstractions;
using welbeTra.Core.Units.Reports.DbViews;
using welbeTra.Core.Units.Services.DbViews;
using welbeTra.Core.Units.Services.Services.Abstractions;
using welbeTra.Core.Units.Users.DbViews;
using welbeTra.Core.Units.Users.Entities;
using welbeTra.Core.Units.Users.Models;
using welbeTra.Core.Units.Users.Services.Abstractions;
using welbeTra.Core.Units.WorkSchedules.Entities;
using welbeTra.Core.Units.WorkSchedules.Services.Abstractions;
using welbeTra.Core.ViewModels.Abstract;
using welbeTra.Core.ViewModels.Orders.ViewModelUnits;
using welbeTra.Core.ViewModels.Orders.ViewModelUnits.Tabs;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using MvvmCross.Core.Navigation;
using MvvmCross.Core.ViewModels;

namespace welbeTra.Core.ViewModels.Orders
{
    public partial class CallOrderViewModel: BaseViewModel
    {

        private readonly IDepartmentCacheService _departmentCacheService;
        private readonly ICityCacheService _cityCacheService;
        private readonly IProfileService _profileService;
        private readonly IDepartmentServiceInfoCacheService _departmentServiceInfoCacheService;
        private readonly IUserCacheService _userCacheService;
        private readonly IDiscountCacheService _discountCacheService;
        private readonly ICalloutOrderCacheService _calloutOrderCacheService;
        private readonly IAddressCacheService _addressCacheService;
        private readonly IWorkScheduleOperationService _scheduleOperationService;
        private readonly ICalloutOperationService _calloutOperationService;
        private readonly ICalloutCacheService _calloutCacheService;
        private readonly ICompanyCacheService _companyCacheService;
        private readonly ICalloutServiceCacheService _calloutServiceCacheService;
        private readonly IOrderCacheService _orderCacheService;
        private readonly IPermissionService _permissionService;

        private string _id;
        private Operation _operation;
        private string _departmentId;
        private string _cityId;
        private string _responsibleUserId;
        private LocationParameter _locationParameter;
        private string _initialPatientId;
        private string _creatorId;
        private CompanyEntity _company;
        private int _currentOffset;
        private bool _canLoadMore;
        private bool _isSearch;
        private DateTime _initialDateTime;
        private MvxObservableCollection<DepartmentCalloutServiceMaterialView> _selectedCalloutServices;
        private MvxObservableCollection<DepartmentCalloutServiceMaterialView> _calloutServicesItemsSource;
        private List<OrderDiscountView> _discounts;
        private MvxAsyncCommand _chooseAddress;
        private string _calloutAddressId;
        private CalloutStatusEnum _status;
        private List<UserScheduleVeiw> _userItemsSource;
        private UserScheduleVeiw _selectedResponsibleUser;
        private DepartmentCollection _departmentItemsSource;
        private CityCollection _cityItemsSource;
        private DateTime? _displayDate;
        private DateTime? _selectedDate;
        private DateTime? _startDate;
        private DateTime? _endDate;
        private DateTime? _savedSelectedDate;
        private bool _showOpenCalendar;
        private MvxCommand _editSelectedDateCommand;
        private AddressPOCO _selectedAddress;
        /// <summary>
        /// The callout lengths offered, from 15 to 120 in steps of 15, eight choices.
        /// </summary>
        private List<int> _calloutLength = new List<int>()
        {
          15,30,45,60,75,90,105,120  
        };

        /// <summary>
        /// Initial count 1 allows one holder at a time.
        /// </summary>
        private readonly SemaphoreSlim _blocker = new SemaphoreSlim(1);
        private int _currentLimit = 60;
        private bool _refunded;
        private UserView _responsibleUser;
        private MvxCommand _loadMore;
        private bool _isMoreLoading;
        private bool _isLoading;

        private MvxObservableCollection<DepartmentOrderServiceMaterialView> _servicesItemsSource;
        private string _userFullName;
        private MvxAsyncCommand _clearSearchCommand;
        private MvxAsyncCommand _addNewTabCommand;
        private OrderCompletionPOCO _selectedTab;
        private string _searchText;
        private DepartmentPOCO _selectedDepartment;
        private long _calloutDate;
        private CityPOCO _selectedCity;
        private long _selectedHour;
        private long _selectedMinute;
        private string _buildingName;
        private string _buildingNumber;
        private DateTime _creationDateTime;
        private string _addressComment;
        private int? _selectedCalloutLength;
        private MvxAsyncCommand _refundCalloutCommand;
        private MvxAsyncCommand _saveCalloutCommand;
        private MvxAsyncCommand _deleteCalloutCommand;
        private MvxAsyncCommand<DepartmentOrderServiceMaterialView> _servicePickUpDoubleClickCommand;
        private string _selectedServicesNames;

        /// <summary>
        /// Each element is one order tab. RepeatCalloutOrder appends here.
        /// </summary>
        private MvxObservableCollection<OrderCompletionPOCO> _itemsSource = new MvxObservableCollection<OrderCompletionPOCO>();

        private RangedCollection<AddressPOCO, AddressView> _patientAddresses = new RangedCollection<AddressPOCO, AddressView>(AddressComparer.Instance);
 


        public CallOrderViewModel(
            IDepartmentCacheService departmentCacheService, 
            ICityCacheService cityCacheService, 
            IProfileService profileService,
            IDepartmentServiceInfoCacheService departmentServiceInfoCacheService,
            IUserCacheService userCacheService,
            IDiscountCacheService discountCacheService,
            ICalloutOrderCacheService calloutOrderCacheService,
            IAddressCacheService addressCacheService,
            IWorkScheduleOperationService scheduleOperationService,
            ICalloutOperationService calloutOperationService,
            ICalloutCacheService calloutCacheService,
            ICompanyCacheService companyCacheService,
            ICalloutServiceCacheService calloutServiceCacheService,
            IOrderCacheService orderCacheService,
            IPermissionService permissionService)
        {
            _departmentCacheService = departmentCacheService;
            _cityCacheService = cityCacheService;
            _profileService = profileService;
            _departmentServiceInfoCacheService = departmentServiceInfoCacheService;
            _userCacheService = userCacheService;
            _discountCacheService = discountCacheService;
            _calloutOrderCacheService = calloutOrderCacheService;
            _addressCacheService = addressCacheService;
            _scheduleOperationService = scheduleOperationService;
            _calloutOperationService = calloutOperationService;
            _calloutCacheService = calloutCacheService;
            _companyCacheService = companyCacheService;
            _calloutServiceCacheService = calloutServiceCacheService;
            _orderCacheService = orderCacheService;
            _permissionService = permissionService;

            // Messages from the order tabs and dialogs are routed into this view model. The
            // subscriptions stay alive as long as Subscriptions holds them.
            Subscriptions.Add(Messenger.Subscribe<RemoveOrderServiceMessage>(msg => RemoveServiceFromOrder(msg.OrderService)));
            Subscriptions.Add(Messenger.Subscribe<DeleteOrderFromTabMessage>(msg => DeleteOrderFromTab(msg.Order)));
            Subscriptions.Add(Messenger.Subscribe<RecalculateCalloutSumMessage>(msg => RecalculateCalloutSum()));
            Subscriptions.Add(Messenger.Subscribe<PatientChangedMessage>(msg => PatientChanged(msg.OldPatientId, msg.NewPatientId)));
            Subscriptions.Add(Messenger.Subscribe<RefundCalloutOrderMessage>(msg => RefundOrderSubscription(msg.OrderId)));
            Subscriptions.Add(Messenger.Subscribe<RepeatCalloutOrderMessage>(msg => RepeatCalloutOrder(msg.Sender)));
        }

        /// <summary>
        /// Turns a past order into a fresh copy. New ids for the order and each service keep the
        /// saved copy from overwriting the order it came from. Execution and result dates are
        /// cleared so the copy does not look already done. A sender that is not an
        /// OrderCompletionView is ignored.
        /// </summary>
        private async void RepeatCalloutOrder(object objSender)
        {
            var order = objSender as OrderCompletionView;
            if(order == null) return;
            order.Id = Guid.NewGuid().ToString();
            order.Status = OrderStatusEnum.Created;
            foreach (var orderService in order.OrderServices)
            {
                orderService.Id = Guid.NewGuid().ToString();
                orderService.CreationDateTime = DateTime.UtcNow;
                orderService.ExecutionDate= null;
                orderService.ResultCreationDate= null;
                orderService.ResultReleaseDate = null;
            }
            // The copy opens as a new tab and is selected. IsRepetition marks it as a repeat
            // rather than an order loaded from the callout.
            var orderModel = new OrderCompletionPOCO
            {
                SessionNumber = 0,
                Model = order,
                IsRepetition = true
            };
            _itemsSource.Add(orderModel);
            SelectedTab = orderModel;
            _calloutOrderCacheService.Save(order, true);
            RepeatDialogIsShown = true;
            RepeatedOrder = order;
        }

        /// <summary>
        /// Handles a refund request for one order. If the callout is already refunded, only the
        /// order list is reloaded and nothing is asked. An empty or blank id is ignored.
        /// </summary>
        private async void RefundOrderSubscription(string orderId)
        {
            if(string.IsNullOrWhiteSpace(orderId)) return;
            if (Status == CalloutStatusEnum.Refunded)
            {
                await GetOrdersForCalloutView();
                return;
            }
            var completeResult = await UserDialogs.Instance.ConfirmAsync(new ConfirmConfig()
            {
                Message = "Вы уверены что хотите вернуть заказ?",
                CancelText = GetText("Cancel"),
                OkText = GetText("OK"),
                
            });
            // Declining the dialog leaves every service and order untouched.
            if(!completeResult) return;
            // The order's services are read before the callout services are removed, because the
            // refund order is built from them below.
            var results = await _calloutServiceCacheService.GetByOrderAsync(orderId);
            var services = await _calloutOperationService.GetCalloutServicesById(Id) ?? new List<CalloutServiceEntity>();
            // Each callout service is first saved as deleted in the cache, then removed through
            // the operation service. Both steps run for every service. An empty list makes this a
            // no-op.
            foreach (var calloutServiceEntity in services)
            {
                calloutServiceEntity.IsDeleted = true;
                await _calloutServiceCacheService.SaveAsync(calloutServiceEntity, false);
            }
            await _calloutOperationService.DeleteCalloutServices(Id);
            var order = CreateOrderEntityFromServices(results.Select(x => x.Service).ToList());
            // A null order means nothing could be built from the services, so no refund is saved
            // or announced.
            if(order == null) return;
            order.Status = OrderStatusEnum.Refund;
            _orderCacheService.Save(order, true);
            // Only the id and the Refund status are sent to listeners. Receivers must not expect
            // the other fields of the order.
            var orderView = new OrderCompletionView
            {
                Id = order.Id,
                Status = OrderStatusEnum.Refund
            };
            Messenger.Publish(new RefundedCalloutOrderMessage(this, orderView));
        }

        
        protected override void RefreshLocale()
        {
            Title = GetText("CalloutTitle");
            
            base.RefreshLocale();
        }

        private void RemoveServiceFromOrder(OrderServicePOCO service)
        {
            SelectedTab?.RemoveOrderService(service);
        }

        /// <summary>
        /// Reacts only when the patient being replaced is the one this callout was loaded with.
        /// Changes to other patients are ignored.
        /// </summary>
        private async void PatientChanged(string oldPatientId, string newPatientId)
        {

            if (oldPatientId != _initialPatientId) return;
            // Cleared before the empty-id check, so removing the patient also removes their
            // addresses from the list.
            PatientAddresses.Clear();
            if (string.IsNullOrWhiteSpace(newPatientId)) return;
            var patient = _departmentCacheService.GetPatientById(newPatientId);
            await GetPatientAddressesAsync(patient.Addresses);
            // Selects the patient's default address. If none is marked default, the selection
            // becomes null, which also clears the building fields.
            SelectedAddress = PatientAddresses.FirstOrDefault(x => x.IsDefault);
        }

        /// <summary>
        /// Raised on request from other screens when order services change. The three totals depend
        /// on services outside this view model.
        /// </summary>
        private void RecalculateCalloutSum()
        {
            RaisePropertyChanged(() => CalloutServicesPrice);
            RaisePropertyChanged(() => TotalAmount);
            RaisePropertyChanged(() => OrderServicesAmount);

        }

        public override void Prepare(ViewModelParameter parameter)
        {
            var calloutParameter = parameter?.Deserialize<CalloutViewModelParameter>();
            // With no usable parameter all ids stay null and the operation keeps its default
            // value.
            if (calloutParameter == null) return;
            _id = calloutParameter.Id;
            _operation = calloutParameter.Operation;
            _departmentId = calloutParameter.DepartmentId;
            _cityId = calloutParameter.CityId;
            _responsibleUserId = calloutParameter.ResponsibleUserId;
            _locationParameter = calloutParameter.LocationParameter;
            _initialDateTime = calloutParameter.InitialDate;

            _initialDateTime = calloutParameter.InitialDate;
        }


        /// <summary>
        /// Order matters. The profile must load before the company, because the company is looked
        /// up by the profile's CompanyId.
        /// </summary>
        public override async Task Initialize()
        {
            await base.Initialize();
            ResponsibleUser = _profileService.GetProfile();
            _company = _companyCacheService.GetCompanyById(ResponsibleUser.CompanyId);
            await InitializeCalloutServices();

            UserDialogs.Instance.ShowLoading();
            IsLoading = true;
            // This runs before cities are loaded. While SelectedCity is still null it returns at
            // once. Users are loaded later, when a date is set.
            InitResponsibleUsers();
             await WhenAll(new[]
             {
                 InitCities(),
                 GetServices(),
                 InitDepartments(),

             });
            IsLoading = false;
            UserDialogs.Instance.HideLoading();

            // Only Read and Refund load a saved callout. Other operations start from the values
            // passed to Prepare.
            switch (_operation)
            {
                case Operation.Read:
                case Operation.Refund:
                    CalloutOrderEntity calloutOrder;
                    IEnumerable<CalloutServiceEntity> services = null;
                    IEnumerable<WorkScheduleEntity> schedules;
                    Task schedulesTask;
                    UserDialogs.Instance.ShowLoading();
                    // The callout, its services and the schedules load concurrently. Each
                    // continuation stores its own result, so a null callout falls back to
                    // Assembling status, the current time and the passed initial date.
                    await WhenAll(new[]
                    {
                        _calloutOrderCacheService.GetByIdAsync(_id ?? string.Empty).ContinueWith(task =>
                        {
                            calloutOrder = task.Result;
                            _departmentId = calloutOrder?.DepartmentId;
                            _cityId = calloutOrder?.CityId;
                            _responsibleUserId = calloutOrder?.ResponsibleUserId;
                            Status = calloutOrder?.Status ?? CalloutStatusEnum.Assembling;
                            _creationDateTime = calloutOrder?.CreationDateTime ?? DateTime.Now;
                            _initialPatientId = calloutOrder?.PatientId;
                            _creatorId = calloutOrder?.CreatorId;
                            _calloutAddressId = calloutOrder?.CalloutAddressId;
                            _initialDateTime = calloutOrder?.CalloutDateTime ?? _initialDateTime;
                            // This writes the backing field, not the property, so
                            // _responsibleUserId is not overwritten here. If no user matches, the
                            // first user in the list is used.
                            _selectedResponsibleUser = UserItemsSource.FirstOrDefault(x => x.Id == _responsibleUserId, UserItemsSource.FirstOrDefault());
                            SelectedCity = CityItemsSource.CreationItems.FirstOrDefault(x => x.Id == calloutOrder?.CityId);
                            // Setting SelectedDate cascades. It sets DisplayDate and
                            // SavedSelectedDate, which re-checks schedules, and it reloads
                            // responsible users. Start and end are then pinned to the same moment.
                            SelectedDate = _initialDateTime;
                            DisplayDate = _initialDateTime;
                            _startDate = DisplayDate;
                            _endDate = DisplayDate;
                            SavedSelectedDate = SelectedDate;
                            Refunded = calloutOrder?.Status == CalloutStatusEnum.Refunded;
                        }),
                        _calloutServiceCacheService.GetByCalloutIdAsync(_id ?? string.Empty).ContinueWith(task =>
                        {
                            services = task.Result;
                        }),
                        (schedulesTask = _scheduleOperationService.GetCurrentByUserIdAndDate(_responsibleUserId, _initialDateTime).ContinueWith(task =>
                        {
                            schedules = task.Result;
                        }))
                    });

                    await schedulesTask;
                    await GetPatientAddressesAsync();
                    await InitSavedCalloutAddresses(_calloutAddressId);

                    // Catalogue services are matched to saved callout services by ServiceId. Saved
                    // ids not in ServicesItemsSource are dropped. A match with no count gets 0.
                    if (services != null)
                    {
                        var serviceIds = services.Select(x => x.ServiceId).ToList();
                        var servs = ServicesItemsSource.Where(x => serviceIds.Contains(x.Id)).ToList();
                        foreach (var serv in servs)
                        {
                            serv.OrderCount = services.FirstOrDefault(x => x.ServiceId == serv.Id)?.ServiceCount ?? 0;
                        }
                        SelectedCalloutServices = new MvxObservableCollection<DepartmentCalloutServiceMaterialView>(
                            servs.Select(x => new DepartmentCalloutServiceMaterialView()
                            {
                                Price = (decimal)x.Price,
                                Service = x,
                                AvailabilityChecked = true,
                                ExecutionDate = _initialDateTime,
                                OrderCount = x.OrderCount,
                                EntityId = _id
                            })
                        );
                    }
                    InitServiceNames();
                    UserDialogs.Instance.HideLoading();

                    break;
            }

            // Subscribed last, so patient changes raised while loading do not reach
            // PatientChanged.
            _orderCacheService.PatientChanged += PatientChanged;
        }

        private async Task InitializeCalloutServices()
        {
            CalloutServices = (await _calloutOperationService.GetCalloutServicesById(Id)).Select(x=>new CalloutServicePOCO(x)).ToList();
        }

        public MvxObservableCollection<DepartmentCalloutServiceMaterialView> SelectedCalloutServices
        {
            get => _selectedCalloutServices;
            // The totals and names are refreshed even when the value is null. InitServiceNames is
            // skipped for null because it enumerates the collection.
            set
            {
                SetProperty(ref _selectedCalloutServices, value);
                RaisePropertyChanged(()=>CalloutServicesPrice);
                RaisePropertyChanged(() => TotalAmount);
                RaisePropertyChanged(() => SelectedServicesNames);
                if(value == null) return;
                InitServiceNames();
            }
        }

        private void InitServiceNames()
        {
            var serviceList = SelectedCalloutServices.Select(x => x.Service.Name).ToList();
            SelectedServicesNames = string.Join(", ", serviceList);
        }

        public MvxObservableCollection<DepartmentCalloutServiceMaterialView> CalloutServicesItemsSource
        {
            get => _calloutServicesItemsSource;
            set => SetProperty(ref _calloutServicesItemsSource, value);
        }

        /// <summary>
        /// Sets the status from the responsible user's schedule for the given day. No schedule
        /// means Absence. A reservation that overlaps the selected range keeps the current status.
        /// Otherwise the status becomes Assembling. A null date changes nothing.
        /// </summary>
        private async void InitSchedules(DateTime? value)
        {
            if (!value.HasValue) return;
            var schedules =
                await _scheduleOperationService.GetCurrentByUserIdAndDate(_responsibleUserId, value.Value);
            if (schedules == null)
            {
                Status = CalloutStatusEnum.Absence;
                return;
            }
            if (value.HasValue && schedules.Any(x => x.IsReserved(((DateTime)SelectedDate).Date, StartDate.Value, EndDate.Value)))
            {
                return;
            }
            Status = CalloutStatusEnum.Assembling;
        }


        private async Task InitializeDiscounts()
        {
            _discounts = await _discountCacheService.GetOrderDiscounts();
        }



        /// <summary>
        /// A new collection replaces the old one. Department addresses are added first, then
        /// patient addresses, and AddressComparer decides how matching entries are treated.
        /// </summary>
        private async Task InitializeAddresses()
        {
            var backendDepartment = _departmentCacheService.GetDepartmentById(_departmentId);
            var backendPatient = _departmentCacheService.GetPatientById(_initialPatientId);
            _patientAddresses = new RangedCollection<AddressPOCO, AddressView>(AddressComparer.Instance, returnAsync: true);
            if (backendDepartment != null)
                await GetPatientAddressesAsync(backendDepartment.Addresses);
            if (backendPatient != null)
                await GetPatientAddressesAsync(backendPatient.Addresses);
        }

        /// <summary>
        /// Opens the callout editor for the current address. The callout id is used when present,
        /// otherwise the saved address id. Services are cloned so edits in that screen do not
        /// change this list.
        /// </summary>
        public IMvxAsyncCommand ChooseAddress =>
            _chooseAddress ?? (_chooseAddress = new MvxAsyncCommand(async () =>
            {
                if (!ValidateAddress())
                {
                    UserDialogs.Instance.Toast("Один из адресов пустой");
                    return;
                }
                var resultId = await NavigationService.ShowViewModel<OpenCalloutOrderCreationViewModel, OpenCalloutViewModelParameter>(new OpenCalloutViewModelParameter()
                {
                    SelectedCalloutAddress = SelectedAddress,
                    BuildingName = BuildingName,
                    BuildingNumber = BuildingNumber,
                    CalloutId = (!string.IsNullOrWhiteSpace(Id))?Id:_calloutAddressId,
                    CalloutDate = SelectedDate,
                    AddressComment = AddressComment,
                    Operation = Operation.Create,
                    ResponsibleUser = SelectedResponsibleUser,
                    CalloutLength = SelectedCalloutLength,
                    CalloutServices = SelectedCalloutServices.Select(x=>x.Clone()).ToList()
                });
                // A null result means the editor closed without saving, and the current address
                // stays.
                if (resultId == null) return;
                _calloutAddressId = resultId;
                SelectedAddress = await _addressCacheService.GetByIdAsync(resultId);
                if(SelectedCalloutServices != null && SelectedCalloutServices.Count>0)
                UserDialogs.Instance.ShowLoading();
                IsLoading = true;
                await InitServices();
                IsLoading = false;
                UserDialogs.Instance.HideLoading();
            }));

        private async Task InitData()
        {
            CalloutServicesItemsSource = SelectedCalloutServices;
            await InitSavedCalloutAddresses(_calloutAddressId);
            var backendDepartment = _departmentCacheService.GetDepartmentById(_departmentId);
            var backendPatient = _departmentCacheService.GetPatientById(_initialPatientId);
            _patientAddresses = new RangedCollection<AddressPOCO, AddressView>(AddressComparer.Instance, returnAsync: true);
            if (backendDepartment != null)
                await GetPatientAddressesAsync(backendDepartment.Addresses);
            if (backendPatient != null)
                await GetPatientAddressesAsync(backendPatient.Addresses);
            if (CityItemsSource?.CreationItems?.Count>0)
                SelectedCity = CityItemsSource.CreationItems.FirstOrDefault(x => x.Id == _cityId);
        }


        /// <summary>
        /// A blank id leaves SelectedAddress as it is.
        /// </summary>
        private async Task InitSavedCalloutAddresses(string addressId)
        {
            if(string.IsNullOrWhiteSpace(addressId)) return;
            SelectedAddress = await _addressCacheService.GetByIdAsync(addressId);
        }

        /// <summary>
        /// Only call departments are listed. With none, cities are loaded directly. Otherwise the
        /// department from the parameter or saved callout is selected, or null if it is absent.
        /// </summary>
        private async Task InitDepartments()
        {
            var result = _departmentCacheService.GetAllByOrder(x => x.IsCallDepartment, "");
            DepartmentItemsSource = new DepartmentCollection(result.Select(x=>new DepartmentPOCO(x)));
            if(DepartmentItemsSource.CreationItems.Count <= 0)
                await InitCities();
            else
            {
                SelectedDepartment = DepartmentItemsSource.CreationItems.FirstOrDefault(x => x.Id == _departmentId);
            }

        }

        public CalloutStatusEnum Status
        {
            get => _status;
            set => SetProperty(ref _status, value);
        }

        private async Task InitCities()
        {
                // Relies on SelectedDepartment having been set.
                var resultCity = _cityCacheService.GetCitiesByDepartment(SelectedDepartment.Id, SelectedDepartment.IsAdminDepartment);
                CityItemsSource = new CityCollection(resultCity.Select(x => new CityPOCO(x)));
                // With no cities the responsible users are loaded anyway. With no city selected,
                // that load returns at once.
                if (CityItemsSource.CreationItems.Count <= 0)
                    InitResponsibleUsers();
                else
                {
                    SelectedCity = CityItemsSource.CreationItems.FirstOrDefault(x => x.Id == _cityId);
                }
        }

        /// <summary>
        /// Lists the city's users who have a schedule on the selected date, or today in UTC when no
        /// date is set. Users without a schedule are left out.
        /// </summary>
        private async void InitResponsibleUsers()
        {
            if (SelectedCity == null) return;
            using (await LoadingOverlay())
            {

                var resultUsers = _userCacheService.GetUsersByCityId(SelectedCity.Id);
                if (resultUsers != null && resultUsers.Count > 0)
                {
                    var users = new List<UserScheduleVeiw>();
                    foreach (var user in resultUsers)
                    {
                        var schedules =
                            await _scheduleOperationService.GetCurrentByUserIdAndDate(user.Id, SelectedDate ?? DateTime.UtcNow);
                        if(schedules == null) continue;
                        users.Add(new UserScheduleVeiw()
                        {
                            Id = user.Id,
                            Name = user.Name,
                            Surname = user.Surname,
                            Patronymic = user.Patronymic,
                            UserSchedules = schedules.ToList(),
                            Reserved = schedules.Any(x=>x.IsReserved((SelectedDate ?? DateTime.UtcNow).Date, StartDate??DateTime.MinValue, EndDate??DateTime.MaxValue))
                        });
                    }
                    UserItemsSource = users;
                    // A user already chosen wins. Next comes the user with _responsibleUserId,
                    // then the first in the list.
                    SelectedResponsibleUser = _selectedResponsibleUser ??
                        UserItemsSource.FirstOrDefault(
                                            x => x.Id == _responsibleUserId,
                                            UserItemsSource.FirstOrDefault()
                                       );
                }
                else
                {
                    UserItemsSource = new List<UserScheduleVeiw>();
                }
            }
                
        }

        public List<UserScheduleVeiw> UserItemsSource
        {
            get => _userItemsSource;
            set => SetProperty(ref _userItemsSource, value);
        }

        /// <summary>
        /// Setting null keeps the last _responsibleUserId, so schedule checks still use the
        /// previous user.
        /// </summary>
        public UserScheduleVeiw SelectedResponsibleUser
        {
            get => _selectedResponsibleUser;
            set
            {
                if(value != null)
                    _responsibleUserId = value.Id;
                SetProperty(ref _selectedResponsibleUser, value);
                
            }
        }

        public DepartmentCollection DepartmentItemsSource
        {
            get => _departmentItemsSource;
            set => SetProperty(ref _departmentItemsSource, value);
        }

        public CityCollection CityItemsSource
        {
            get => _cityItemsSource;
            set => SetProperty(ref _cityItemsSource, value);
        }

        public DateTime? DisplayDate
        {
            get => _displayDate;
            set => SetProperty(ref _displayDate, value);
        }

        /// <summary>
        /// Setting a date re-checks schedules through SavedSelectedDate and rebuilds the user list.
        /// Clearing it only clears the displayed and saved dates.
        /// </summary>
        public DateTime? SelectedDate
        {
            get => _selectedDate;
            set
            {
                SetProperty(ref _selectedDate, value);
                DisplayDate = value;
                SavedSelectedDate = value;
                if (value.HasValue)
                {
                    InitResponsibleUsers();
                }
            }
        }


        public DateTime? StartDate
        {
            get => _startDate;
            set => SetProperty(ref _startDate, value);
        }
        public DateTime? EndDate
        {
            get => _endDate;
            set => SetProperty(ref _endDate, value);
        }

        public DateTime? SavedSelectedDate
        {
            get => _savedSelectedDate;
            // The schedule check starts before the field is stored. It receives the value directly
            // and does not read SavedSelectedDate.
            set
            {
                InitSchedules(value);
                SetProperty(ref _savedSelectedDate, value);
            }
        }

        public bool ShowOpenCalendar
        {
            get => _showOpenCalendar;
            set => SetProperty(ref _showOpenCalendar, value);
        }

        /// <summary>
        /// Same editor as ChooseAddress, but no services are passed, so only the date, length, user
        /// and address are edited there.
        /// </summary>
        public ICommand EditSelectedDateCommand =>
            _editSelectedDateCommand ?? (_editSelectedDateCommand = new MvxCommand(async () =>
            {
                var resultId = await NavigationService.ShowViewModel<OpenCalloutOrderCreationViewModel, OpenCalloutViewModelParameter>(new OpenCalloutViewModelParameter()
                {
                    SelectedCalloutAddress = SelectedAddress,
                    BuildingName = BuildingName,
                    BuildingNumber = BuildingNumber,
                    CalloutId = (!string.IsNullOrWhiteSpace(Id))?Id:_calloutAddressId,
                    CalloutDate = SelectedDate,
                    AddressComment = AddressComment,
                    Operation = Operation.Create,
                    ResponsibleUser = SelectedResponsibleUser,
                    CalloutLength = SelectedCalloutLength
                });
                if (resultId == null) return;
                _calloutAddressId = resultId;
                SelectedAddress = await _addressCacheService.GetByIdAsync(resultId);
            }));

        public AddressPOCO SelectedAddress
        {
            get => _selectedAddress;
            set
            {
                SetProperty(ref _selectedAddress, value);
                SetAddressProperties(value);
            }
        }

        public bool Refunded
        {
            get => _refunded;
            set => SetProperty(ref _refunded, value);
        }

        /// <summary>
        /// A null address clears all three fields instead of keeping the values of the previous
        /// address.
        /// </summary>
        private void SetAddressProperties(AddressPOCO address)
        {
            BuildingNumber = address?.BuildingNumber;
            BuildingName = address?.BuildingName;
            AddressComment = address?.Comment;
        }

        public RangedCollection<AddressPOCO, AddressView> PatientAddresses
        {
            get => _patientAddresses;
            set => SetProperty(ref _patientAddresses, value);
        }
        
        private async void InitializeServices()
        {
            var result = _departmentCacheService.GetServicesWithInfo(_departmentId);
            await Task.CompletedTask;
        }

        public UserView ResponsibleUser
        {
            get => _responsibleUser;
            set => SetProperty(ref _responsibleUser, value);
        }
        /// <summary>
        /// Does nothing while CanLoadMore is false, so the last page is not requested again.
        /// </summary>
        public MvxCommand LoadMore => _loadMore ?? (_loadMore = new MvxCommand(async () => {
            if (CanLoadMore)
                await GetMore();
        }));

        public bool IsMoreLoading
        {
            get => _isMoreLoading;
            set => SetProperty(ref _isMoreLoading, value);
        }

        public bool IsLoading
        {
            get => _isLoading;
            set => SetProperty(ref _isLoading, value);
        }

        public MvxObservableCollection<DepartmentOrderServiceMaterialView> ServicesItemsSource
        {
            get => _servicesItemsSource;
            set => SetProperty(ref _servicesItemsSource, value);
        }

        public string UserFullName
        {
            get => _userFullName;
            set => SetProperty(ref _userFullName, value);
        }
    }
}
