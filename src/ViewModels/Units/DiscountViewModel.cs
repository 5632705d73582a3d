/*
 * Backs the screen that creates or edits a discount: its name, type, value, start and end dates,
 * active flag, departments and services. Prepare reads the operation and id, and Initialize then
 * loads reference data and, for an update, the saved discount and its links. Messenger
 * subscriptions and the bulk-add command change the service list. Save and close both use
 * NeedUpdate, which compares current input with the loaded snapshot, to choose between closing at
 * once, asking the user, or sending a create or update request.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using MvvmCross.Core.ViewModels;
using MvvmCross.Plugins.Messenger;
using welbeTra.Core.Common.Enums;
using welbeTra.Core.Common.Models;
using welbeTra.Core.Common.Models.Messages;
using welbeTra.Core.Units.Departments.Entities;
using welbeTra.Core.Units.Departments.Services.Abstractions;
using welbeTra.Core.Units.Discounts.Entities;
using welbeTra.Core.Units.Discounts.Enums;
using welbeTra.Core.Units.Discounts.Helpers;
using welbeTra.Core.Units.Discounts.Models;
using welbeTra.Core.Units.Discounts.Services.Abstractions;
using welbeTra.Core.Units.Permissions.Abstractions;
using welbeTra.Core.Units.Permissions.Enums;
using welbeTra.Core.Units.Services.Collections;
using welbeTra.Core.Units.Services.DbViews;
using welbeTra.Core.Units.Services.Models;
using welbeTra.Core.ViewModels.Abstract;
using welbeTra.Core.ViewModels.Lists;
using welbeTra.Core.Common.Extensions;

namespace welbeTra.Core.ViewModels.Units
{
    public class DiscountViewModel : BaseViewModel
    {
        /// <summary>
        /// Dependencies assigned once in the constructor: cache services supply the saved data, the
        /// operation service performs create and update, and the permission service decides whether
        /// the view is editable.
        /// </summary>
        private readonly IDiscountCacheService _discountCacheService;
        private readonly IDiscountOperationService _discountOperationService;
        private readonly IDiscountServiceCacheService _discountServiceCacheService;
        private readonly IDepartmentCacheService _departmentCacheService;
        private readonly IPermissionService _permissionService;
        
        private string _discountId;
        private Operation _operation;
        private DiscountEntity _discount;
        /// <summary>
        /// Department and service links as loaded in Initialize, kept apart from the edited
        /// collections so NeedUpdate can detect changes; both stay null on the Create path.
        /// </summary>
        private List<DiscountDepartmentEntity> _discountDepartments;
        private List<ServiceView> _discountServices;
        private string _name;
        private List<DiscountType> _discountTypes;
        private MvxObservableCollection<DepartmentEntity> _departments;
        private MvxObservableCollection<DepartmentEntity> _selectedDepartments;
        private DiscountType _selectedDiscountType;
        private DateTime? _dateStart;
        private DateTime? _displayDateStart;
        private bool _showOpenCalendarStart;
        private bool _showOpenCalendarEnd;
        private DateTime? _dateEnd;
        private DateTime? _displayDateEnd;
        /// <summary>
        /// Held as text so the field keeps exactly what the user typed; it is parsed only when
        /// saving.
        /// </summary>
        private string _amount;

        private MvxAsyncCommand _pickUpServicesCommand;
        private MvxAsyncCommand _bulkAddServicesCommand;
        private MvxAsyncCommand _saveCommand;
        private MvxCommand _closeCommand;
        private MvxCommand _editDateStartCommand;
        private MvxCommand _editDateEndCommand;
        
        /// <summary>
        /// Service list bound to the view, built with ServiceComparer.Instance; AddService and
        /// RemoveService match entries by Id.
        /// </summary>
        private ServiceCollection _services = new ServiceCollection(Core.Units.Services.Comparers.ServiceComparer.Instance);
        private IsActiveData _isActiveData = new IsActiveData();

        public DiscountViewModel(
            IDiscountCacheService discountCacheService,
            IDiscountOperationService discountOperationService,
            IDiscountServiceCacheService discountServiceCacheService,
            IDepartmentCacheService departmentCacheService,
            IPermissionService permissionService)
        {
            _discountCacheService = discountCacheService;
            _discountOperationService = discountOperationService;
            _discountServiceCacheService = discountServiceCacheService;
            _departmentCacheService = departmentCacheService;
            _permissionService = permissionService;

            // The add handler is async because a duplicate shows an alert; the remove handler is
            // synchronous. Both subscriptions go into Subscriptions.
            Subscriptions.Add(Messenger.Subscribe<PickUpServiceMessage>(async msg => await AddService(msg.Service)));
            Subscriptions.Add(Messenger.Subscribe<RemoveServiceMessage>(msg => RemoveService(msg.ServiceId)));
        }

        #region Override Methods

        protected override void RefreshLocale()
        {
            Title = GetText("DiscountTitle");

            base.RefreshLocale();
        }

        public override void Prepare(ViewModelParameter parameter)
        {
            base.Prepare(parameter);
            
            // Computed before the parameter is parsed; RemoveService and CanClose check this flag.
            CanEditView = _permissionService.CanEditData(DataItem.Discounts);

            // The parameter holds the Operation (create or update) and the discount Id that
            // Initialize and SaveChanges use.
            var pars = parameter.Deserialize<ViewModelOperationParameter>();
            _operation = pars.Operation;
            _discountId = pars.Id;
        }

        public override Task Initialize()
        {
            return ServerCommandWrapperService.ServerCommandWrapperParallel(async () =>
            {
                // Discount types and departments load first for both operations, so the pickers
                // are filled even for a new discount.
                DiscountTypes = DiscountTypeHelper.DiscountTypes;
                Departments = new MvxObservableCollection<DepartmentEntity>(await _departmentCacheService.GetDepartments());

                // A new discount has no stored data: only the calendars' display dates are set,
                // and _discount, _discountDepartments and _discountServices stay null, which
                // CheckFields and NeedUpdate depend on.
                if (_operation == Operation.Create)
                {
                    DisplayDateEnd = DateTime.Today;
                    DisplayDateStart = DateTime.Today;

                    return;
                }

                _discount = await _discountCacheService.GetDiscount(_discountId);
                _discountDepartments = await _discountCacheService.GetDiscountDepartments(_discountId);
                    
                if (_discountDepartments.Count > 0)
                {
                    // Selected departments are taken from the loaded Departments list, matched by
                    // Id. A linked id with no loaded department is dropped from the selection but
                    // stays in the snapshot, so NeedUpdate then reports a change.
                    var departmentIds = _discountDepartments.Select(x => x.DepartmentId);
                    SelectedDepartments = new MvxObservableCollection<DepartmentEntity>(Departments.Where(x => departmentIds.Contains(x.Id)));
                }
                else
                {
                    SelectedDepartments = new MvxObservableCollection<DepartmentEntity>();
                }

                Name = _discount.Name;
                    
                // With the Default type the selection stays null, so SaveChanges rejects the form
                // until a type is chosen.
                if (_discount.Type != DiscountTypeEnum.Default) 
                    SelectedDiscountType = DiscountTypeHelper.GetCurrentDiscount(_discount.Type);
                    
                // The DateStart setter also sets DisplayDateStart, and that setter in turn sets
                // DisplayDateEnd, so these assignments cascade.
                DateStart = _discount.DateStart;
                DisplayDateEnd = DateStart ?? DateTime.Today;

                DateEnd = _discount.DateEnd;
                // Assigning DisplayDateStart also overwrites DisplayDateEnd with the same value
                // through its setter.
                DisplayDateStart = DateEnd ?? DateTime.Today;
                    
                // Formatted with the invariant culture so CheckFields can compare it with the same
                // formatting, and so SaveChanges' invariant parse reads it back.
                Amount = _discount.Value.ToString(CultureInfo.InvariantCulture);
                IsActiveData.SetIsActive(_discount.IsActive);

                _discountServices = await _discountServiceCacheService.GetServicesForDiscount(_discountId);
                Services.HandleRange(_discountServices);
            });
        }

        #endregion

        #region Properties

        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }

        public List<DiscountType> DiscountTypes
        {
            get => _discountTypes;
            set => SetProperty(ref _discountTypes, value);
        }

        public MvxObservableCollection<DepartmentEntity> Departments
        {
            get => _departments;
            set => SetProperty(ref _departments, value);
        }

        public MvxObservableCollection<DepartmentEntity> SelectedDepartments
        {
            get => _selectedDepartments;
            set => SetProperty(ref _selectedDepartments, value);
        }

        public DiscountType SelectedDiscountType
        {
            get => _selectedDiscountType;
            set => SetProperty(ref _selectedDiscountType, value);
        }

        public DateTime? DateStart
        {
            get => _dateStart;
            set
            {
                SetProperty(ref _dateStart, value);

                // A cleared start date resets the start display date to today instead of leaving
                // it null.
                DisplayDateStart = value ?? DateTime.Today;
            }
        }

        public DateTime? DisplayDateStart
        {
            get => _displayDateStart;
            set
            {
                SetProperty(ref _displayDateStart, value);

                // Every change to the start display date is copied into DisplayDateEnd, with today
                // used when the value is null.
                DisplayDateEnd = value ?? DateTime.Today;
            }
        }

        public bool ShowOpenCalendarStart
        {
            get => _showOpenCalendarStart;
            set => SetProperty(ref _showOpenCalendarStart, value);
        }

        public bool ShowOpenCalendarEnd
        {
            get => _showOpenCalendarEnd;
            set => SetProperty(ref _showOpenCalendarEnd, value);
        }

        public DateTime? DateEnd
        {
            get => _dateEnd;
            set => SetProperty(ref _dateEnd, value);
        }

        public DateTime? DisplayDateEnd
        {
            get => _displayDateEnd;
            set => SetProperty(ref _displayDateEnd, value);
        }

        public string Amount
        {
            get => _amount;
            set => SetProperty(ref _amount, value);
        }

        public ServiceCollection Services
        {
            get => _services;
            set => SetProperty(ref _services, value);
        }

        public IsActiveData IsActiveData
        {
            get => _isActiveData;
            set => SetProperty(ref _isActiveData, value);
        }

        #endregion

        #region Private Methods

        private async Task AddService(ServicePOCO service)
        {
            // A service whose Id is already in the list is not added again; the user gets an alert
            // instead.
            if (Services.FirstOrDefault(x => x.Id == service.Id) != null)
            {
                await AsyncAlertFromResources("CurrentItemAlreadyInsertedText");

                return;
            }

            Services.InsertItem(service);
        }

        private void RemoveService(string serviceId)
        {
            // Removal is ignored when the user has no edit permission, when the id is empty, or
            // when no service with that id is listed.
            if(!CanEditView)
                return;

            if (string.IsNullOrEmpty(serviceId))
                return;

            var currentService = Services.FirstOrDefault(x => x.Id == serviceId);

            if (currentService == null)
                return;

            Services.Remove(currentService);
        }

        private async Task<bool> SaveChanges()
        {
            // Checks run in order, name, then type, then amount, and stop at the first failure
            // with one alert and false, so nothing is sent to the server.
            if (string.IsNullOrWhiteSpace(Name))
            {
                await AsyncAlertFromResources("EmptyDiscountNameErrorText");

                return false;
            }
            
            if (SelectedDiscountType == null)
            {
                await AsyncAlertFromResources("ChooseDiscountTypeErrorText");

                return false;
            }
            
            // Amount must parse with invariant culture and without group separators, so a comma
            // such as in "5,5" is rejected rather than read as 55.
            if (!double.TryParse(Amount, NumberStyles.Any & ~NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out var amount))
            {
                await AsyncAlertFromResources("IncorrectDiscountErrorText");

                return false;
            }

            // Set by the local function through the closure. It stays false unless the create or
            // update call reports success.
            var saveResult = false;
            async Task AsyncSaveCommandProcess()
            {
                // Null dates stay null. DepartmentIds and DiscountServicesIds take the current
                // selections, not the loaded snapshot, and for Create the Id is whatever Prepare
                // received.
                var discount = new Discount
                {
                    Name = Name,
                    Id = _discountId,
                    Type = SelectedDiscountType.Type,
                    DateEnd = DateEnd?.ToLocalTime(),
                    DateStart = DateStart?.ToLocalTime(),
                    Value = amount,
                    IsActive = IsActiveData.IsActive,
                    DepartmentIds = SelectedDepartments?.Select(x => x.Id).ToList(),
                    DiscountServicesIds = Services?.Select(x=>x.Id).ToList()
                };

                if (_operation == Operation.Create)
                {
                    var createResult = await _discountOperationService.CreateDiscount(discount);
                    
                    // On failure the operation result's Result text is passed to
                    // AsyncAlertFromResources as the alert key.
                    if(!createResult.OperationSucceeded)
                        await AsyncAlertFromResources(createResult.Result);
                    else
                        saveResult = true;

                    return;
                }

                var updateResult = await _discountOperationService.UpdateDiscount(discount);
                
                if(!updateResult.OperationSucceeded)
                    await AsyncAlertFromResources(updateResult.Result);
                else
                    saveResult = true;
            }

            // The request runs inside the busy wrapper, and this method returns only after that
            // await completes.
            await ServerCommandWrapperService.ServerCommandWrapperWithBusy(AsyncSaveCommandProcess);

            return saveResult;
        }

        private bool NeedUpdate()
        {
            // Stops at the first difference found: plain fields first, then departments, then
            // services.
            var result = CheckFields();
            if (result)
                return true;

            var discountDepartments = _discountDepartments?.Select(x => x.DepartmentId);
            var departments = SelectedDepartments?.Select(x => x.Id);

            // Department ids are compared as sets in any order, so reselecting the same
            // departments in another order is not a change.
            bool res = discountDepartments.UnorderedEqual(departments);
            if (!res)
                return true;

            var discountServices = _discountServices?.Select(x => x.Id);
            var services = Services?.Select(x => x.Id);

            // Services are compared by Id the same way, so removing a service and adding it back
            // counts as no change.
            var res2 = discountServices.UnorderedEqual(services);
            return !res2;
        }

        private bool CheckFields() //Проверка изменения полей
        {
            // With no loaded discount any entry counts as a change: a non-blank name or amount, a
            // chosen type, any date, or an inactive flag.
            if (_discount == null) 
                return !string.IsNullOrWhiteSpace(Name) ||
                       !string.IsNullOrWhiteSpace(Amount) ||
                       SelectedDiscountType != null ||
                       !IsActiveData.IsActive ||
                       DateStart != null ||
                       DateEnd != null;

            // Amount is compared as text, so for a stored value 5 (formatted "5") typing "5.0"
            // reports a change even though it parses to the same number. Dates go through
            // DayPrecisionEquals instead of ==.
            return _discount.Name != Name ||
                   _discount.Value.ToString(CultureInfo.InvariantCulture) != Amount ||
                   SelectedDiscountType?.Type != _discount.Type ||
                   IsActiveData.IsActive != _discount.IsActive ||
                   !DateStart.DayPrecisionEquals(_discount.DateStart) ||
                   !DateEnd.DayPrecisionEquals(_discount.DateEnd);
        }

        #endregion
        
        #region Commands

        /// <summary>
        /// Opens the picker without reading a result. This view model adds services only when a
        /// PickUpServiceMessage arrives.
        /// </summary>
        public IMvxAsyncCommand PickUpServicesCommand =>
            _pickUpServicesCommand ?? (
                _pickUpServicesCommand = new MvxAsyncCommand(async () =>
                {
                    await NavigationService.Navigate<PickUpServicesViewModel>();
                }));
        
        public IMvxAsyncCommand BulkAddServicesCommand =>
            _bulkAddServicesCommand ?? (
                _bulkAddServicesCommand = new MvxAsyncCommand(async () =>
                {
                    await ServerCommandWrapperService.ServerCommandWrapperParallel(async () =>
                    {
                        // Waits for the bulk-add screen's result. A null result or payload leaves
                        // Services unchanged; otherwise the returned services go to HandleRange.
                        var result = await NavigationService.Navigate<BulkAddServicesViewModel, ViewModelResult>();
                        var bulkResult = result?.Deserialize<List<ServiceView>>();
                        if (bulkResult != null) Services.HandleRange(bulkResult);
                    });
                }));

        public IMvxAsyncCommand SaveCommand =>
            _saveCommand ?? (
                _saveCommand = new MvxAsyncCommand(async () =>
                {
                    // An update with no changes closes without a server call. A create always goes
                    // through SaveChanges, so an empty new form shows the name error.
                    if (_operation == Operation.Update && !NeedUpdate())
                    {
                        await NavigationService.Close(this);

                        return;
                    }

                    // The view closes only after a successful save; after a validation or server
                    // failure it stays open so the user can correct the input.
                    var saveResult = await SaveChanges();
                    if (saveResult)
                        await NavigationService.Close(this);
                }));
        
        public override ICommand CloseCommand =>
            _closeCommand ?? (_closeCommand = new MvxCommand(async () =>
            {
                // Closing goes through CanClose, so unsaved changes prompt before the view goes
                // away.
                if(await CanClose())
                    await NavigationService.Close(this);
            }));

        public ICommand EditDateStartCommand =>
            _editDateStartCommand ?? (_editDateStartCommand = new MvxCommand(async () =>
            {
                // Each call flips the start calendar's visibility, so one command both opens and
                // closes it.
                ShowOpenCalendarStart = !ShowOpenCalendarStart;
            }));
        
        public ICommand EditDateEndCommand =>
            _editDateEndCommand ?? (_editDateEndCommand = new MvxCommand(async () =>
            {
                // Same toggle for the end calendar, separate from the start flag so the two
                // calendars open independently.
                ShowOpenCalendarEnd = !ShowOpenCalendarEnd;
            }));

        #endregion

        public override async Task<bool> CanClose()
        {
            // A read-only view cannot hold changes, so it always closes without checking.
            if (CanEditView == false)
                return true;
            
            if (NeedUpdate())
            {
                // If the user declines, the edits are discarded and the view closes; if the user
                // accepts, the changes are saved first.
                var result = await UserInteractionService.ConfirmAsync(GetText("DataChangedText"));
                if (!result)
                    return true;
                
                var saveResult = await SaveChanges();
                // A failed save keeps the view open so the entered data is not lost.
                if (!saveResult)
                    return false;
            }
            
            return true;
        }
    }
}
