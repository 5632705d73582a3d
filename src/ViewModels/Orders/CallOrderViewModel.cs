/*
 * Backs a screen for creating or editing a callout. It holds the callout's order tabs, the chosen
 * callout services, the patient address, department, city, date and responsible nurse, and exposes
 * them as bindable properties and commands. Prepare copies the navigation parameter into private
 * ids that later lookups read, so it has to run before the Init methods. Department, city and
 * nurse lists load in a chain, and each step picks its entry by an id taken from Prepare. The
 * selected date and city drive the nurse lookup. Messenger subscriptions made in the constructor
 * let order tabs ask this model to remove services, refund or repeat orders, recalculate sums and
 * reload addresses.
 */
using welbeTra.Core.Common.Collections;
using welbeTra.Core.Common.Enums;
using welbeTra.Core.Common.Extensions;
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
using welbeTra.Core.Units.Cities.Comparers;
using welbeTra.Core.Units.Cities.Models;
using welbeTra.Core.Units.Cities.Services.Abstractions;
using welbeTra.Core.Units.Companies.Entities;
using welbeTra.Core.Units.Companies.Services.Abstractions;
using welbeTra.Core.Units.Departments.Collections;
using welbeTra.Core.Units.Departments.Comparers;
using welbeTra.Core.Units.Departments.DbViews;
using welbeTra.Core.Units.Departments.Models;
using welbeTra.Core.Units.Departments.Services.Abstractions;
using welbeTra.Core.Units.Discounts.DbViews;
using welbeTra.Core.Units.Discounts.Services.Abstractions;
using welbeTra.Core.Units.Orders.Enums;
using welbeTra.Core.Units.Orders.Models;
using welbeTra.Core.Units.Orders.Services.Abstractions;
using welbeTra.Core.Units.Permissions.Abstractions;
using welbeTra.Core.Units.Profile.Abstractions;
using welbeTra.Core.Units.Services.DbViews;
using welbeTra.Core.Units.Services.Services.Abstractions;
using welbeTra.Core.Units.Users.DbViews;
using welbeTra.Core.Units.Users.Entities;
using welbeTra.Core.Units.Users.Models;
using welbeTra.Core.Units.Users.Services.Abstractions;
using welbeTra.Core.Units.WorkSchedules.Services.Abstractions;
using welbeTra.Core.ViewModels.Abstract;
using welbeTra.Core.ViewModels.Orders.ViewModelUnits;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using MvvmCross.Core.Navigation;
using MvvmCross.Core.ViewModels;

namespace welbeTra.Core.ViewModels.Orders
{
    public partial class CallOrderViewModel: BaseViewModel
    {

        /// <summary>
        /// Injected services, each assigned once in the constructor and read by the methods that
        /// load lists, addresses and orders.
        /// </summary>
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

        /// <summary>
        /// Filled by Prepare. _departmentId, _cityId and _responsibleUserId later pick the matching
        /// list entries. _responsibleUserId is also overwritten whenever a non-null nurse is
        /// selected.
        /// </summary>
        private string _id;
        private Operation _operation;
        private string _departmentId;
        private string _cityId;
        private string _responsibleUserId;
        private LocationParameter _locationParameter;
        private string _initialPatientId;
        private string _creatorId;
        private CompanyEntity _company;
        /// <summary>
        /// Paging state: LoadMore does nothing while _canLoadMore is false.
        /// </summary>
        private int _currentOffset;
        private bool _canLoadMore;
        private bool _isSearch;
        private string _searchQuery;
        private DateTime _initialDateTime;
        /// <summary>
        /// The callout services picked for this callout. Setting the collection refreshes price,
        /// total and the joined names.
        /// </summary>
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
        /// Choices offered for the callout length: eight values from 15 to 120 in steps of 15.
        /// </summary>
        private List<int> _calloutLength = new List<int>()
        {
          15,30,45,60,75,90,105,120  
        };

        /// <summary>
        /// Initial count of one, so code that waits on it passes one holder at a time.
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
        /// The order tabs of the callout. RepeatCalloutOrder appends copies here, and
        /// RefundOrderSubscription reloads every entry.
        /// </summary>
        private MvxObservableCollection<OrderCompletionPOCO> _itemsSource = new MvxObservableCollection<OrderCompletionPOCO>();

        /// <summary>
        /// AddressComparer decides which entries count as the same address when AddressView records
        /// are merged in.
        /// </summary>
        private RangedCollection<AddressPOCO, AddressView> _patientAddresses = new RangedCollection<AddressPOCO, AddressView>(AddressComparer.Instance);
 


        /// <summary>
        /// Stores the services and subscribes to messages sent by order tabs and other screens.
        /// Each subscription token goes into Subscriptions. MvvmCross holds subscribers weakly, so
        /// a token must stay referenced for its handler to keep firing.
        /// </summary>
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

            // The removal acts on the selected tab only. The patient change passes both the old
            // and the new patient id so the address list can be rebuilt.
            Subscriptions.Add(Messenger.Subscribe<RemoveOrderServiceMessage>(msg => RemoveServiceFromOrder(msg.OrderService)));
            Subscriptions.Add(Messenger.Subscribe<DeleteOrderFromTabMessage>(msg => DeleteOrderFromTab(msg.Order)));
            Subscriptions.Add(Messenger.Subscribe<RecalculateCalloutSumMessage>(msg => RecalculateCalloutSum()));
            Subscriptions.Add(Messenger.Subscribe<PatientChangedMessage>(msg => SetAddresses(msg.OldPatientId, msg.NewPatientId)));
            Subscriptions.Add(Messenger.Subscribe<RefundCalloutOrderMessage>(msg => RefundOrderSubscription(msg.OrderId)));
            // Only a Sender that is an order tab leads to a copy; anything else returns early.
            Subscriptions.Add(Messenger.Subscribe<RepeatCalloutOrderMessage>(msg => RepeatCalloutOrder(msg.Sender)));
        }

        /// <summary>
        /// Turns a past order into a fresh copy. New ids for the order and each service keep the
        /// saved copy from overwriting the order it came from. The copy is read again from the
        /// local cache, so the tab it came from stays as it is; refund marks are cleared so the
        /// copy does not look already refunded. A sender that is not an order tab is ignored.
        /// </summary>
        private async void RepeatCalloutOrder(object objSender)
        {
            var source = objSender as OrderCompletionPOCO;
            if(source == null) return;
            // The source id with the Update operation makes Initialize load the stored order. Only
            // after loading are the ids replaced below.
            var order = new OrderCompletionPOCO(new ViewModelOperationParameter { Id = source.Id, Operation = Operation.Update });
            await order.Initialize(_departmentId);
            // The new id is set before the loop, so every service's OrderId points at the copy
            // rather than at the source order.
            order.Id = Guid.NewGuid().ToString();
            order.Status = OrderStatuses.NewOrder;
            order.RefundType = OrderRefundType.Default;
            foreach (var orderService in order.OrderServiceItemsSource)
            {
                orderService.Id = Guid.NewGuid().ToString();
                orderService.OrderId = order.Id;
                orderService.IsRefunded = false;
                orderService.OrderRefundId = null;
            }
            // Tubes and questions get new ids on save.
            order.PreanalyticsTubesItemsSource.ForEach(x => x.Id = null);
            foreach (var question in order.PreanalyticsQuestionsItemsSource) question.Id = null;
            // The copy opens as a new tab and is selected. OrderType Repeat marks it as a repeat
            // rather than an order loaded from the callout.
            order.OrderType = OrderTypes.Repeat;
            // The permission is built after Status is set to NewOrder. It combines that status
            // with the current role and the repeat flag.
            order.EditOrderPermission = new EditOrderPermission { OrderStatus = order.Status, UserRole = _permissionService.Role, IsOrderRepeat = true };
            _itemsSource.Add(order);
            SelectedTab = order;
            // The copy is already the selected tab here, so length and sums are refreshed to
            // include its services.
            SetSelectedCalloutLength();
            RecalculateCalloutSum();
        }

        /// <summary>
        /// Blank ids are ignored. When the callout is already refunded, no question is asked: each
        /// tab is reloaded in turn with _departmentId, and the method ends.
        /// </summary>
        private async void RefundOrderSubscription(string orderId)
        {
            if(string.IsNullOrWhiteSpace(orderId)) return;
            if (Refunded)
            {
                foreach (var tab in ItemsSource)
                    await tab.Initialize(_departmentId);
                return;
            }
            var completeResult = await UserInteractionService.ConfirmAsync(
                "Вы уверены что хотите вернуть заказ?",
                okText: GetText("OK"),
                cancelText: GetText("Cancel"));
            // Declining the dialog returns with nothing changed.
            if(!completeResult) return;
            // The refund screen checks the order and builds the refund document.
            CheckForOrderRefund(orderId);
        }

        
        protected override void RefreshLocale()
        {
            // The title is set before the base call runs its own locale refresh.
            Title = GetText("CalloutTitle");
            
            base.RefreshLocale();
        }

        private void RemoveServiceFromOrder(OrderServicePOCO service)
        {
            // With no selected tab, the removal is dropped.
            SelectedTab?.RemoveOrderService(service);
        }

        private void RecalculateCalloutSum()
        {
            // Only raises change notices, so bindings re-read the three amount properties. Any
            // change to services or tabs that alters a sum needs this call to reach the view.
            RaisePropertyChanged(() => CalloutServicesPrice);
            RaisePropertyChanged(() => TotalAmount);
            RaisePropertyChanged(() => OrderServicesAmount);

        }

        public override void Prepare(ViewModelParameter parameter)
        {
            // A null parameter, or one that deserializes to null, returns early. Every id then
            // stays null, and later lookups match nothing.
            var calloutParameter = parameter?.Deserialize<CalloutViewModelParameter>();
            if (calloutParameter == null) return;
            _id = calloutParameter.Id;
            _operation = calloutParameter.Operation;
            _departmentId = calloutParameter.DepartmentId;
            _cityId = calloutParameter.CityId;
            _responsibleUserId = calloutParameter.ResponsibleUserId;
            _locationParameter = calloutParameter.LocationParameter;
            // The initial date and patient id are only stored here for later steps.
            _initialDateTime = calloutParameter.InitialDate;

            _initialPatientId = calloutParameter.InitialPatientId;
        }


        public MvxObservableCollection<DepartmentCalloutServiceMaterialView> SelectedCalloutServices
        {
            get => _selectedCalloutServices;
            set
            {
                // The three notices are raised even for null.
                SetProperty(ref _selectedCalloutServices, value);
                RaisePropertyChanged(()=>CalloutServicesPrice);
                RaisePropertyChanged(() => TotalAmount);
                RaisePropertyChanged(() => SelectedServicesNames);
                // Names rebuild only for a non-null collection, so setting null leaves
                // SelectedServicesNames showing the previous text.
                if(value == null) return;
                InitServiceNames();
            }
        }

        private void InitServiceNames()
        {
            // Joins service names with a comma and a space. Services named A and B give "A, B"; an
            // empty collection gives an empty string.
            var serviceList = SelectedCalloutServices.Select(x => x.Service.Name).ToList();
            SelectedServicesNames = string.Join(", ", serviceList);
        }

        public MvxObservableCollection<DepartmentCalloutServiceMaterialView> CalloutServicesItemsSource
        {
            get => _calloutServicesItemsSource;
            set => SetProperty(ref _calloutServicesItemsSource, value);
        }

        /// <summary>
        /// Opens the map address picker for the selected city and region. The building fields,
        /// date, length and nurse are edited on this screen. A cancelled picker keeps the current
        /// address.
        /// </summary>
        public IMvxAsyncCommand ChooseAddress =>
            _chooseAddress ?? (_chooseAddress = new MvxAsyncCommand(async () =>
            {
                await SearchCity();
            }));

        private async Task InitData()
        {
            // Assigns the same collection instance, not a copy, so changes to one are seen through
            // the other.
            CalloutServicesItemsSource = SelectedCalloutServices;
            await InitSavedCalloutAddresses(_calloutAddressId);
            // With no cities loaded, SelectedCity is left as it was. With cities loaded but none
            // matching _cityId, it becomes null.
            if (CityItemsSource?.Count>0)
                SelectedCity = CityItemsSource.FirstOrDefault(x => x.Id == _cityId);
        }


        /// <summary>
        /// A blank id leaves SelectedAddress as it is. The saved address joins the list, so it can
        /// be selected there.
        /// </summary>
        private async Task InitSavedCalloutAddresses(string addressId)
        {
            if(string.IsNullOrWhiteSpace(addressId)) return;
            // When the cache returns nothing, the list is unchanged. The lookup below then sets
            // SelectedAddress to null unless that address is already listed.
            var address = await _addressCacheService.GetAddressForCallout(addressId);
            if (address != null)
                PatientAddresses.HandleRange(new List<AddressView> { address });
            SelectedAddress = PatientAddresses.FirstOrDefault(x => x.Id == addressId);
        }

        private async Task InitDepartments()
        {
            // Uses the profile's department ids, or an empty list when there is no profile.
            var result = await _departmentCacheService.GetCalloutDepartmentViewsByIds(_profileService.Profile?.DepartmentIds ?? new List<string>());
            DepartmentItemsSource = new DepartmentCollection(result, DepartmentComparer.Instance);
            // Cities load here only when no department came back. Otherwise the department is
            // picked by _departmentId, and no match gives null.
            if(DepartmentItemsSource.Count <= 0)
                await InitCities();
            else
            {
                SelectedDepartment = DepartmentItemsSource.FirstOrDefault(x => x.Id == _departmentId);
            }

        }

        public CalloutStatusEnum Status
        {
            get => _status;
            set => SetProperty(ref _status, value);
        }

        private async Task InitCities()
        {
                // Without a department the list stays empty.
                var resultCity = await _cityCacheService.GetCitiesForDepartment(SelectedDepartment?.Id);
                CityItemsSource = new CityCollection(resultCity, CityComparer.Instance);
                // An empty city list goes straight to the nurse lookup. Otherwise the city
                // matching _cityId is selected, or null if none matches.
                if (CityItemsSource.Count <= 0)
                    InitResponsibleUsers();
                else
                {
                    SelectedCity = CityItemsSource.FirstOrDefault(x => x.Id == _cityId);
                }
        }

        /// <summary>
        /// Lists the city's mobile nurses who have a schedule on the selected date, or today in UTC
        /// when no date is set. Nurses without a schedule are left out.
        /// </summary>
        private async void InitResponsibleUsers()
        {
            // Without a city nothing loads, and the current nurse list stays.
            if (SelectedCity == null) return;
            await ServerCommandWrapperService.ServerCommandWrapperWithBusy(async () =>
            {

                // Runs inside the busy wrapper. Result reads a member of the awaited response; it
                // is not a blocking wait on a task.
                var resultUsers = (await _scheduleOperationService.GetNurcesForSelectedDay(SelectedCity.Id, SelectedDate ?? DateTime.UtcNow)).Result;
                if (resultUsers != null && resultUsers.Count > 0)
                {
                    UserItemsSource = resultUsers;
                    // A nurse already selected is kept. Otherwise the nurse matching
                    // _responsibleUserId is chosen, falling back to the first one listed. For
                    // example, with list [A, B] and a saved id of B, B is chosen; with an unknown
                    // id, A is chosen.
                    SelectedResponsibleUser = _selectedResponsibleUser ??
                        UserItemsSource.FirstOrDefault(
                                            x => x.Id == _responsibleUserId,
                                            UserItemsSource.FirstOrDefault()
                                       );
                }
                else
                {
                    // No nurses clears the list, but SelectedResponsibleUser keeps its old value.
                    UserItemsSource = new List<UserScheduleVeiw>();
                }
            });
                
        }

        public List<UserScheduleVeiw> UserItemsSource
        {
            get => _userItemsSource;
            set => SetProperty(ref _userItemsSource, value);
        }

        public UserScheduleVeiw SelectedResponsibleUser
        {
            get => _selectedResponsibleUser;
            set
            {
                // Setting null does not clear _responsibleUserId, so the last chosen id is still
                // used by later lookups.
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

        public DateTime? SelectedDate
        {
            get => _selectedDate;
            set
            {
                // The date is mirrored into DisplayDate and SavedSelectedDate, whose setter
                // recomputes the work schedule times.
                SetProperty(ref _selectedDate, value);
                DisplayDate = value;
                SavedSelectedDate = value;
                // Nurses reload only for a non-null date. Clearing the date keeps the current
                // nurse list.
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
            set
            {
                // Runs on every set, even with an unchanged value, and before the field is
                // updated. SetWorkScheduleTimes therefore still sees the old _savedSelectedDate in
                // the field.
                SetWorkScheduleTimes(value);
                SetProperty(ref _savedSelectedDate, value);
            }
        }

        public bool ShowOpenCalendar
        {
            get => _showOpenCalendar;
            set => SetProperty(ref _showOpenCalendar, value);
        }

        /// <summary>
        /// Opens or closes the calendar of the date field; the date, length and nurse are edited on
        /// this screen.
        /// </summary>
        public ICommand EditSelectedDateCommand =>
            _editSelectedDateCommand ?? (_editSelectedDateCommand = new MvxCommand(OnDateClick));

        public AddressPOCO SelectedAddress
        {
            get => _selectedAddress;
            set
            {
                // Storing the address also overwrites the building number, building name and
                // comment from it.
                SetProperty(ref _selectedAddress, value);
                SetAddressProperties(value);
            }
        }

        public bool Refunded
        {
            get => _refunded;
            // Read by RefundOrderSubscription: when true, tabs reload instead of a refund being
            // offered.
            set => SetProperty(ref _refunded, value);
        }

        private void SetAddressProperties(AddressPOCO address)
        {
            // A null address clears all three fields.
            BuildingNumber = address?.BuildingNumber;
            BuildingName = address?.BuildingName;
            AddressComment = address?.Comment;
        }

        public RangedCollection<AddressPOCO, AddressView> PatientAddresses
        {
            // Replacing the collection drops addresses merged in earlier, such as the saved
            // callout address.
            get => _patientAddresses;
            set => SetProperty(ref _patientAddresses, value);
        }

        public UserView ResponsibleUser
        {
            get => _responsibleUser;
            set => SetProperty(ref _responsibleUser, value);
        }
        public MvxCommand LoadMore => _loadMore ?? (_loadMore = new MvxCommand(async () => {
            // Paging continues only while _canLoadMore is true; otherwise the command does
            // nothing.
            if (_canLoadMore)
                OnLoadMoreServices();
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
            // Services offered for orders, separate from the callout's own
            // CalloutServicesItemsSource.
            get => _servicesItemsSource;
            set => SetProperty(ref _servicesItemsSource, value);
        }

        public string UserFullName
        {
            // Plain bindable text, raising a change notice when the value changes.
            get => _userFullName;
            set => SetProperty(ref _userFullName, value);
        }
    }
}
