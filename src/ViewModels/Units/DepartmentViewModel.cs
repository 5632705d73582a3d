/*
 * Backs the screen for creating or editing one department. Prepare reads the operation and id from
 * the navigation parameter. Initialize then loads regions, companies and the fixed option lists,
 * and in edit mode copies the cached department into the bindable fields and snapshots its cities.
 * A prompt confirms changes to the Prinovex location, department type and region, and the old
 * value comes back if the user declines. Region and city loading is handed to DepartmentCityData
 * and the region-cities service. SaveChanges validates fields in a fixed order and creates or
 * updates the department; the save command, the credentials command and CanClose all go through
 * it, with NeedUpdate deciding whether anything changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using welbeTra.Core.Common.Enums;
using welbeTra.Core.Common.Extensions;
using welbeTra.Core.Common.Models;
using welbeTra.Core.Helpers;
using welbeTra.Core.Resources;
using welbeTra.Core.ViewModels.Abstract;
using welbeTra.Core.Units.Cities.Collections;
using welbeTra.Core.Units.Cities.Models;
using welbeTra.Core.Units.Companies.Entities;
using welbeTra.Core.Units.Companies.Services.Abstractions;
using welbeTra.Core.Units.Departments.API.Abstractions;
using welbeTra.Core.Units.Departments.Entities;
using welbeTra.Core.Units.Departments.Enums;
using welbeTra.Core.Units.Departments.Helpers;
using welbeTra.Core.Units.Departments.Models;
using welbeTra.Core.Units.Departments.Services.Abstractions;
using welbeTra.Core.Units.Permissions.Abstractions;
using welbeTra.Core.Units.Permissions.Enums;
using welbeTra.Core.Units.Regions.Collections;
using welbeTra.Core.Units.Regions.Comparers;
using welbeTra.Core.Units.Regions.Entities;
using welbeTra.Core.Units.Regions.Models;
using welbeTra.Core.Units.Regions.Services.Abstractions;
using System.Threading.Tasks;

namespace welbeTra.Core.ViewModels.Units
{
    public class DepartmentViewModel : BaseViewModel
    {
        /// <summary>
        /// Injected once in the constructor. The cache services feed Initialize, the operation
        /// service does create and update, and the API service changes integration credentials.
        /// </summary>
        private readonly IRegionCacheService _regionCacheService;
        private readonly IDepartmentCacheService _departmentCacheService;
        private readonly IDepartmentOperationService _departmentOperationService;
        private readonly ICompanyCacheService _companyCacheService;
        private readonly IPermissionService _permissionService;
        private readonly IPrinovexLocationsService _prinovexLocationsService;
        private readonly IDepartmentsApiService _departmentsApiService;
        private readonly IDepartmentRegionCitiesService _departmentRegionCitiesService;

        #region fields

        /// <summary>
        /// Id of the department being edited. It comes from the navigation parameter and, after a
        /// successful create, from the server result, so the credentials call can target the new
        /// record.
        /// </summary>
        private string _departmentId;

        /// <summary>
        /// Create or Update, chosen in Prepare. It switches to Update once a create succeeds, which
        /// turns later saves into updates and enables the no-change shortcut in SaveCommand.
        /// </summary>
        private Operation _operation;
        /// <summary>
        /// Cached entity loaded in edit mode. It stays null for a new department, even after that
        /// department has been created, and CheckFields uses null to pick the empty-form check.
        /// </summary>
        private DepartmentEntity _department;

        /// <summary>
        /// Snapshot of the single city taken right after InitData in edit mode; CheckFields
        /// compares it with the current selection to detect city edits.
        /// </summary>
        private CityPOCO _initialSelectedCity;

        /// <summary>
        /// Copied with ToList, so later edits to SelectedCities do not alter this snapshot.
        /// </summary>
        private List<CityPOCO> _initialSelectedCities;

        #endregion

        #region bindable properties

        /// <summary>
        /// Holds the region and city selections; the constructor wires its region-changed event to
        /// reload cities.
        /// </summary>
        private DepartmentCityData _departmentCityData = new DepartmentCityData();

        public DepartmentCityData DepartmentCityData
        {
            get { return _departmentCityData; }
            set { SetProperty(ref _departmentCityData, value); }
        }

        private string _name;

        public string Name
        {
            get { return _name; }
            set { SetProperty(ref _name, value); }
        }

        private string _phone;

        public string Phone
        {
            get { return _phone; }
            set { SetProperty(ref _phone, value); }
        }

        private string _email;

        public string Email
        {
            get { return _email; }
            set { SetProperty(ref _email, value); }
        }

        private string _comment;

        public string Comment
        {
            get { return _comment; }
            set { SetProperty(ref _comment, value); }
        }

        private bool _canEditPrinovexLocations;

        public bool CanEditPrinovexLocations
        {
            get { return _canEditPrinovexLocations; }
            set { SetProperty(ref _canEditPrinovexLocations, value); }
        }

        private bool _hasRegion;

        public bool HasRegion
        {
            get { return _hasRegion; }
            set { SetProperty(ref _hasRegion, value); }
        }

        /// <summary>
        /// True for a new department; Initialize sets it false when an existing one is opened.
        /// </summary>
        private bool _canEditMainData = true;

        public bool CanEditMainData
        {
            get { return _canEditMainData; }
            set { SetProperty(ref _canEditMainData, value); }
        }

        private bool _cashPayAllowed;

        public bool CashPayAllowed
        {
            get => _cashPayAllowed;
            set => SetProperty(ref _cashPayAllowed, value);
        }

        private bool _cardPayAllowed;

        public bool CardPayAllowed
        {
            get => _cardPayAllowed;
            set => SetProperty(ref _cardPayAllowed, value);
        }

        private bool _bankPayAllowed;

        public bool BankPayAllowed
        {
            get => _bankPayAllowed;
            set => SetProperty(ref _bankPayAllowed, value);
        }

        private List<PrinovexLocation> _prinovexLocations;

        public List<PrinovexLocation> PrinovexLocations
        {
            get { return _prinovexLocations; }
            set { SetProperty(ref _prinovexLocations, value); }
        }

        private PrinovexLocation _selectedPrinovexLocation;

        public PrinovexLocation SelectedPrinovexLocation
        {
            get { return _selectedPrinovexLocation; }
            set
            {
                // The previous item is looked up in PrinovexLocations by the current selection's
                // Location, so the list must be assigned before this setter runs; Initialize
                // assigns it first.
                var prevLocation = PrinovexLocations.FirstOrDefault(x => x.Location == SelectedPrinovexLocation?.Location);
                SetProperty(ref _selectedPrinovexLocation, value);

                CheckChangePrinovexLocations(value, prevLocation);
            }
        }

        /// <summary>
        /// The method is async void, so the new value is already stored while the prompt is open,
        /// and nothing is asked when there was no previous item. When the user declines, the
        /// backing field is set to the old item before the setter is called again. That re-entrant
        /// call finds the old item as its previous value, takes the equal branch and only raises
        /// PropertyChanged to push the old item back to the view, with no second prompt.
        /// </summary>
        private async void CheckChangePrinovexLocations(PrinovexLocation location, PrinovexLocation prevLocation)
        {
            if (prevLocation != null)
            {
                // The equal branch also serves the rollback below, so the restored item reappears
                // in the view.
                if (location == prevLocation)
                {
                    RaisePropertyChanged(nameof(SelectedPrinovexLocation));
                }
                else
                {
                    var choose = await UserInteractionService.ConfirmAsync(GetText("ChangePrinovexLocationAlertText"));

                    if (!choose)
                    {
                        _selectedPrinovexLocation = prevLocation;
                        SelectedPrinovexLocation = prevLocation;
                    }
                }
            }
        }

        private List<DepartmentType> _departmentTypes;

        public List<DepartmentType> DepartmentTypes
        {
            get { return _departmentTypes; }
            set { SetProperty(ref _departmentTypes, value); }
        }

        private DepartmentType _selectedDepartmentType;

        public DepartmentType SelectedDepartmentType
        {
            get { return _selectedDepartmentType; }
            set
            {
                // The lookup by Type needs DepartmentTypes to be set first; Initialize assigns it
                // before any selection.
                var prevType = DepartmentTypes.FirstOrDefault(x => x.Type == SelectedDepartmentType?.Type);
                SetProperty(ref _selectedDepartmentType, value);

                CheckChangeDepartmentType(value, prevType);
            }
        }

        /// <summary>
        /// A prompt appears only when a different type replaces an existing one, and declining
        /// rolls back the same way as for the location. A first selection, or a confirmed change,
        /// clears the region and asks the service to rebuild the region and city data for the new
        /// type.
        /// </summary>
        private async void CheckChangeDepartmentType(DepartmentType type, DepartmentType prevType)
        {
            if (prevType != null)
            {
                // Selecting the same type again only refreshes the binding and keeps the region
                // and cities.
                if (type == prevType)
                {
                    RaisePropertyChanged(nameof(SelectedDepartmentType));
                    return;
                }
                else
                {
                    var choose = await UserInteractionService.ConfirmAsync(GetText("ChooseDepartmentTypeAlertString"));

                    if (!choose)
                    {
                        _selectedDepartmentType = prevType;
                        SelectedDepartmentType = prevType;

                        return;
                    }
                }
            }

            // The region is cleared before the rebuild, so a region chosen under the old type is
            // not carried into the new one.
            DepartmentCityData.SetSelectedRegion(null);

            await _departmentRegionCitiesService.ReinitDataForType(DepartmentCityData, type);
        }

        private List<IntegrationType> _integrationTypes;

        public List<IntegrationType> IntegrationTypes
        {
            get { return _integrationTypes; }
            set { SetProperty(ref _integrationTypes, value); }
        }

        private List<TaxType> _taxTypes;

        public List<TaxType> TaxTypes
        {
            get => _taxTypes;
            set => SetProperty(ref _taxTypes, value);
        }

        private TaxType _selectedTaxType;

        public TaxType SelectedTaxType
        {
            get => _selectedTaxType;
            set => SetProperty(ref _selectedTaxType, value);
        }

        private IntegrationType _selectedIntegrationType;

        public IntegrationType SelectedIntegrationType
        {
            get { return _selectedIntegrationType; }
            set
            {
                SetProperty(ref _selectedIntegrationType, value);

                // Locations can be edited only for the Prinovex integration; any other or no
                // selection turns editing off.
                if (value != null && value.Type == IntegrationTypeEnum.Prinovex)
                    CanEditPrinovexLocations = true;
                else
                    CanEditPrinovexLocations = false;
            }
        }

        private List<CompanyEntity> _companies;

        public List<CompanyEntity> Companies
        {
            get { return _companies; }
            set { SetProperty(ref _companies, value); }
        }

        private CompanyEntity _selectedCompany;

        public CompanyEntity SelectedCompany
        {
            get { return _selectedCompany; }
            set { SetProperty(ref _selectedCompany, value); }
        }

        private RegionCollection _regions;

        public RegionCollection Regions
        {
            get { return _regions; }
            set { SetProperty(ref _regions, value); }
        }

        private RegionPOCO _selectedRegion;

        public RegionPOCO SelectedRegion
        {
            get { return _selectedRegion; }
            set
            {
                // Regions must be loaded before this setter runs, because the previous region is
                // found in it by Id.
                var prevRegion = Regions.FirstOrDefault(x => x.Id == SelectedRegion?.Id);
                SetProperty(ref _selectedRegion, value);

                CheckChangeRegion(value, prevRegion);
            }
        }

        /// <summary>
        /// Uses the same confirm-and-rollback pattern as the location. This handler only prompts;
        /// city reloading is driven instead by DepartmentCityData's region event.
        /// </summary>
        private async void CheckChangeRegion(RegionPOCO region, RegionPOCO prevRegion)
        {
            if (prevRegion != null)
            {
                if (region == prevRegion)
                {
                    RaisePropertyChanged(nameof(SelectedRegion));
                }
                else
                {
                    var choose = await UserInteractionService.ConfirmAsync(GetText("ChangeRegionAlertText"));

                    if (!choose)
                    {
                        _selectedRegion = prevRegion;
                        SelectedRegion = prevRegion;
                    }
                }
            }
        }

        /// <summary>
        /// Active-flag wrapper. For a new form, CheckFields treats IsActive true as the untouched
        /// state.
        /// </summary>
        private IsActiveData _isActiveData = new IsActiveData();

        public IsActiveData IsActiveData
        {
            get { return _isActiveData; }
            set { SetProperty(ref _isActiveData, value); }
        }

        /// <summary>
        /// Login, Password and ConfirmPassword are read only by ChangeIntegrationCredentialsCommand
        /// and are not part of the department that SaveChanges sends.
        /// </summary>
        private string _login;

        public string Login
        {
            get => _login;
            set => SetProperty(ref _login, value);
        }

        private string _password;

        public string Password
        {
            get => _password;
            set => SetProperty(ref _password, value);
        }
        
        private string _confirmPassword;

        public string ConfirmPassword
        {
            get => _confirmPassword;
            set => SetProperty(ref _confirmPassword, value);
        }
        
        /// <summary>
        /// Filled from the credentials API result after a successful change.
        /// </summary>
        private string _externalId;
        
        public string ExternalId
        {
            get => _externalId;
            set => SetProperty(ref _externalId, value);
        }

        #endregion
        
        #region constructor

        public DepartmentViewModel(
            IRegionCacheService regionCacheService,
            IDepartmentCacheService departmentCacheService,
            IDepartmentOperationService departmentOperationService,
            ICompanyCacheService companyCacheService,
            IPermissionService permissionService,
            IPrinovexLocationsService prinovexLocationsService,
            IDepartmentsApiService departmentsApiService,
            IDepartmentRegionCitiesService departmentRegionCitiesService
        )
        {
            _regionCacheService = regionCacheService;
            _departmentCacheService = departmentCacheService;
            _departmentOperationService = departmentOperationService;
            _companyCacheService = companyCacheService;
            _permissionService = permissionService;
            _prinovexLocationsService = prinovexLocationsService;
            _departmentsApiService = departmentsApiService;
            _departmentRegionCitiesService = departmentRegionCitiesService;

            // Ties city loading to region changes made through DepartmentCityData for the lifetime
            // of this view model.
            DepartmentCityData.OnRegionChanged += DepartmentRegionChanged;
        }

        /// <summary>
        /// Reloads the city options for the current department type inside the parallel server
        /// wrapper. The service receives DepartmentCityData itself, and the event's region argument
        /// is not read.
        /// </summary>
        private async void DepartmentRegionChanged(object sender, RegionEntity e)
        {
            await ServerCommandWrapperService.ServerCommandWrapperParallel(async () =>
            {
                await _departmentRegionCitiesService.InitCitiesForRegion(DepartmentCityData, SelectedDepartmentType);
            });
        }

        #endregion

        protected override void RefreshLocale()
        {
            Title = Translator.GetText("DepartmentTitle");

            base.RefreshLocale();
        }

        /// <inheritdoc/>
        public override void Prepare(ViewModelParameter parameter)
        {
            base.Prepare(parameter);

            // Editing rights come from the department permission; when this is false, CanClose
            // skips the unsaved-changes prompt.
            CanEditView = _permissionService.CanEditData(DataItem.Departments);

            // The parameter carries the operation and the department id. Initialize relies on
            // both, so Prepare must run first.
            var operationData = parameter.Deserialize<ViewModelOperationParameter>();

            _operation = operationData.Operation;
            _departmentId = operationData.Id;
        }

        /// <inheritdoc/>
        public override async Task Initialize()
        {
            // Every list that a selection setter searches is loaded here, before any selection is
            // made.
            var regions = await _regionCacheService.GetRegions();
            Regions = new RegionCollection(regions, RegionComparer.Instance);

            var companies = await _companyCacheService.GetCompanies();
            Companies = companies;

            DepartmentTypes = DepartmentTypeHelper.Departments;
            IntegrationTypes = IntegrationTypeHelper.IntegrationTypes;
            TaxTypes = TaxTypeHelper.TaxTypes;
            PrinovexLocations = _prinovexLocationsService.PrinovexLocations;

            // In edit mode, main data becomes read-only and fields are copied from the cached
            // entity. For Create everything stays empty and _department stays null.
            if (_operation != Operation.Create)
            {
                CanEditMainData = false;

                _department = await _departmentCacheService.GetDepartment(_departmentId);

                Name = _department.Name;

                // Phone is normalized with RawPhoneNumber here, on save and in CheckFields, so
                // formatting differences do not count as edits.
                Phone = _department.Phone.RawPhoneNumber();

                Email = _department.Email;

                Comment = _department.Comment;

                // Written to the backing field to skip the setter. Its first-selection path would
                // clear the region and rebuild city data, and InitData below could not then rely
                // on a clean state.
                _selectedDepartmentType = DepartmentTypeHelper.GetCurrentDepartmentType(_department.Type);
                RaisePropertyChanged(nameof(SelectedDepartmentType));

                // Set after the type but before CanEditPrinovexLocations below, which the setter
                // also sets; the later line sets it from the stored integration type.
                SelectedIntegrationType = IntegrationTypeHelper.GetCurrentDepartmentType(_department.IntegrationType);

                SelectedTaxType = TaxTypeHelper.GetCurrentTaxType(_department.TaxType);

                IsActiveData.SetIsActive(_department.IsActive);

                CanEditPrinovexLocations = _department.IntegrationType == IntegrationTypeEnum.Prinovex;

                CashPayAllowed = _department.CashPayAllowed;

                CardPayAllowed = _department.CardPayAllowed;

                BankPayAllowed = _department.BankPayAllowed;

                // Goes through the setter. With nothing selected yet, the lookup compares against
                // a null Location, so a prompt appears only if some list item has a null Location.
                // A stored location missing from the list leaves the selection null.
                SelectedPrinovexLocation = PrinovexLocations?.FirstOrDefault(x => x.Location == _department.Location);

                // An empty CompanyId leaves SelectedCompany null, which SaveChanges later rejects
                // with the choose-company alert.
                if (!string.IsNullOrEmpty(_department.CompanyId))
                {
                    this.SelectedCompany =
                        Companies.FirstOrDefault(x => x.Id == _department.CompanyId);
                }
                // Needs SelectedDepartmentType set above. The city snapshots below must be taken
                // after this call has filled DepartmentCityData.
                await _departmentRegionCitiesService.InitData(DepartmentCityData, _departmentId, _department.RegionId, SelectedDepartmentType);
                
                _initialSelectedCity = DepartmentCityData.SelectedCity;
                _initialSelectedCities = DepartmentCityData.SelectedCities.ToList();
            }
        }

        /// <summary>
        /// Delegates to CheckFields; true means the form holds edits that are worth saving or
        /// asking about.
        /// </summary>
        private bool NeedUpdate()
        {
            return CheckFields();
        }

        /// <summary>
        /// For a new department (_department null), this returns false only when every listed field
        /// is empty or unset and IsActive is true. The payment flags and the Prinovex location are
        /// not part of that check.
        /// </summary>
        private bool CheckFields()
        {
            if (_department == null)
            {
                if (string.IsNullOrWhiteSpace(Name) && string.IsNullOrWhiteSpace(Phone) && string.IsNullOrWhiteSpace(Email) &&
                    string.IsNullOrWhiteSpace(Comment) && string.IsNullOrWhiteSpace(DepartmentCityData.SelectedRegion?.Id) &&
                    DepartmentCityData.SelectedCity == null && (DepartmentCityData.SelectedCities == null || !DepartmentCityData.SelectedCities.Any()) 
                    && string.IsNullOrWhiteSpace(SelectedCompany?.Id) && SelectedIntegrationType?.Type == null && IsActiveData.IsActive && SelectedTaxType == null)
                {
                    return false;
                }

                return true;
            }
            
            // City ids are compared without regard to order, so reordering the same cities is no
            // change. For example, initial [A, B] against current [B, A] is equal, and the result
            // is false if everything else matches.
            var initialSelectedCityIds = _initialSelectedCities?.Select(x => x.Id);

            var selectedCityIds = DepartmentCityData.SelectedCities?.Select(x => x.Id);

            // Null type selections map to Default before being compared with the stored enums, so
            // an unset selection equals a stored Default. A mismatch in any single field makes the
            // negated result true.
            return !((SelectedIntegrationType?.Type ?? IntegrationTypeEnum.Default) == _department.IntegrationType
                     && (SelectedDepartmentType?.Type ?? DepartmentTypeEnum.Default) == _department.Type
                     && SelectedPrinovexLocation?.Location == _department.Location
                     && Name == _department.Name
                     && Phone.RawPhoneNumber() == _department.Phone.RawPhoneNumber()
                     && Email == _department.Email
                     && Comment == _department.Comment
                     && DepartmentCityData.SelectedRegion?.Id == _department.RegionId
                     && SelectedCompany?.Id == _department.CompanyId
                     && _initialSelectedCity?.Id == DepartmentCityData.SelectedCity?.Id
                     && initialSelectedCityIds.UnorderedEqual(selectedCityIds)
                     && _department.IsActive == IsActiveData.IsActive
                     && SelectedTaxType?.Type == _department.TaxType
                     && _department.CashPayAllowed == CashPayAllowed
                     && _department.CardPayAllowed == CardPayAllowed
                     && _department.BankPayAllowed == BankPayAllowed);
        }

        /// <summary>
        /// Checks fields in a fixed order and stops at the first failure with one alert, returning
        /// false. Only when all checks pass does it build the department and call create or update
        /// inside the busy wrapper. A result of true means the service reported success.
        /// </summary>
        private async Task<bool> SaveChanges()
        {
            if (string.IsNullOrWhiteSpace(SelectedCompany?.Id))
            {
                await AsyncAlertFromResources("ChooseCompanyString");
                return false;
            }
            
            if (string.IsNullOrWhiteSpace(Name))
            {
                await AsyncAlertFromResources("EmptyDepartmentNameErrorText");
                return false;
            }
            
            if (SelectedDepartmentType == null || SelectedDepartmentType.Type == DepartmentTypeEnum.Default)
            {
                await AsyncAlertFromResources("ChooseDepartmentType");
                return false;
            }
            
            if (string.IsNullOrWhiteSpace(DepartmentCityData.SelectedRegion?.Id))
            {
                await AsyncAlertFromResources("RegionNotSelectedText");
                return false;
            }
            
            // Comes after the type and region checks, because the city rule depends on the type
            // already validated above.
            if (!await CheckCities())
                return false;

            // Email is optional; only a non-blank value has to pass IsValidEmail.
            if (!string.IsNullOrWhiteSpace(Email) && !Email.IsValidEmail())
            {
                await AsyncAlertFromResources("InvalidEmailText");
                return false;
            }
            
            if (SelectedIntegrationType == null || SelectedIntegrationType.Type == IntegrationTypeEnum.Default)
            {
                await AsyncAlertFromResources("ChooseIntegrationType");
                return false;
            }

            if (SelectedIntegrationType.Type == IntegrationTypeEnum.Prinovex &&
                SelectedPrinovexLocation == null)
            {
                await AsyncAlertFromResources("EmptyPrinovexLocation");
                return false;
            }

            // A tax type and at least one payment method are required only for Station
            // departments; other types may save without them.
            if (SelectedTaxType == null && SelectedDepartmentType.Type == DepartmentTypeEnum.Station)
            {
                await AsyncAlertFromResources("NotSelectedTaxType");
                return false;
            }

            if (!CashPayAllowed && !CardPayAllowed && !BankPayAllowed &&
                SelectedDepartmentType.Type == DepartmentTypeEnum.Station)
            {
                await AsyncAlertFromResources("NoPaymentTypesSelected");
                return false;
            }

            // Set inside the wrapper lambda, and stays false unless the create or update succeeds.
            var saveResult = false;

            await ServerCommandWrapperService.ServerCommandWrapperWithBusy(async () =>
            {
                // CityIds takes the single SelectedCity when one is set, otherwise every entry of
                // SelectedCities. A Station with city X sends [X]; a Callout with A and B and no
                // single city sends [A, B]. The phone is normalized as in CheckFields.
                var department = new Department
                {
                    Id = _departmentId,
                    Name = Name,
                    Email = Email,
                    Phone = Phone.RawPhoneNumber(),
                    Comment = Comment,
                    CompanyId = SelectedCompany.Id,
                    Type = SelectedDepartmentType.Type,
                    IntegrationType = SelectedIntegrationType.Type,
                    Location = SelectedPrinovexLocation?.Location,
                    IsActive = IsActiveData.IsActive,
                    TaxType = SelectedTaxType?.Type,
                    CashPayAllowed = CashPayAllowed,
                    CardPayAllowed = CardPayAllowed,
                    BankPayAllowed = BankPayAllowed,
                    RegionId = DepartmentCityData.SelectedRegion?.Id,
                    CityIds = DepartmentCityData.SelectedCity == null ? DepartmentCityData.SelectedCities.Select(x => x.Id).ToList() : new List<string>{DepartmentCityData.SelectedCity.Id},
                };                               

                if (_operation == Operation.Create)
                {
                    var result = await _departmentOperationService.CreateDepartment(department);

                    if (!result.OperationSucceeded)
                    {
                        await AsyncAlertFromResources(result.ErrorKey);
                        return;
                    }

                    // Keeping the new id and switching to Update makes a repeated save, or the
                    // credentials call, target this record instead of creating another.
                    // _department is not set here, so NeedUpdate keeps using the empty-form check.
                    _departmentId = result.Result.Id;
                    _operation = Operation.Update;

                    saveResult = true;
                }
                else
                {
                    var result = await _departmentOperationService.UpdateDepartment(department);

                    if (!result.OperationSucceeded)
                    {
                        await AsyncAlertFromResources(result.ErrorKey);
                        return;
                    }

                    saveResult = true;
                }
            });

            return saveResult;
        }

        /// <summary>
        /// Callout departments need at least one city in SelectedCities, and Station departments
        /// need SelectedCity. Any other type passes without a city check.
        /// </summary>
        private async Task<bool> CheckCities()
        {
            if (SelectedDepartmentType?.Type == DepartmentTypeEnum.Callout && (DepartmentCityData.SelectedCities == null || !DepartmentCityData.SelectedCities.Any()))
            {
                await AsyncAlertFromResources("CityNotSelectedText");
                return false;
            }
            
            if (SelectedDepartmentType?.Type == DepartmentTypeEnum.Station && DepartmentCityData.SelectedCity == null)
            {
                await AsyncAlertFromResources("CityNotSelectedText");
                return false;
            }

            return true;
        }

        #region commands

        private IMvxAsyncCommand<string> _insertCommand;

        public IMvxAsyncCommand<string> InsertCommand
        {
            get {
                // Created once and cached. Reads clipboard text through the platform service and,
                // on success, stores it normalized by RawPhoneNumber; a failed read leaves Phone
                // unchanged.
                return _insertCommand ?? (_insertCommand = new MvxAsyncCommand<string>(async item =>
                    {
                        var clipboardResult = Mvx.Resolve<welbeTra.Core.PlatformAbstractions.IPlatformService>().TryGetTextFromClipboard();

                        if (clipboardResult.OperationSucceeded){
                            Phone = clipboardResult.Result.RawPhoneNumber();

                        }
                    }));
            }
        }

        private IMvxAsyncCommand _changeIntegrationCredentialsCommand;

        public IMvxAsyncCommand ChangeIntegrationCredentialsCommand
        {
            get
            {
                // Checks for a login, a non-empty password and a matching confirmation before any
                // server call. A department not yet created is saved first, because the API call
                // needs _departmentId; if that save fails, nothing is sent.
                return _changeIntegrationCredentialsCommand ??=
                    new MvxAsyncCommand(async () =>
                    {
                        if (string.IsNullOrWhiteSpace(Login))
                        {
                            await AsyncAlertFromResources("EmptyLoginErrorText");
                            return;
                        }

                        if (string.IsNullOrWhiteSpace(Password))
                        {
                            await AsyncAlertFromResources("EmptyPasswordErrorText");
                            return;
                        }
                        
                        if (Password != ConfirmPassword)
                        {
                            await AsyncAlertFromResources("ConfirmPasswordErrorText");
                            return;
                        }

                        await ServerCommandWrapperService.InternetServerCommandWrapperWithBusy(async () =>
                        {
                            if (_operation == Operation.Create)
                            {
                                var saveSucceed = await SaveChanges();

                                if (!saveSucceed)
                                    return;

                                // Saved now: a later save edits this department instead of adding another.
                                _operation = Operation.Update;
                            }
                            
                            // On success the returned ExternalId is shown. On failure the error
                            // key is shown as an alert and ExternalId keeps its previous value.
                            var apiResult =
                                await _departmentsApiService.ChangeIntegrationCredentials(_departmentId, Login, Password);

                            if (!apiResult.OperationSucceeded)
                            {
                                await AsyncAlertFromResources(apiResult.ErrorKey);
                            }
                            else
                            {
                                ExternalId = apiResult.Result.ExternalId;
                            }
                        });
                    });
            }
        }


        private IMvxAsyncCommand _saveCommand;

        public IMvxAsyncCommand SaveCommand
        {
            get
            {
                // In Update mode with no edits, the view closes without a server call. Otherwise
                // it saves and closes only on success, so a failed save leaves the view open with
                // the alert from SaveChanges. A new department is always validated, even when the
                // form is empty.
                return _saveCommand ??
                       (_saveCommand = new MvxAsyncCommand(async () =>
                       {
                           if (_operation == Operation.Update && !NeedUpdate())
                           {
                               await NavigationService.Close(this);
                               return;
                           }

                           var saveResult = await SaveChanges();

                           if (saveResult)
                               await NavigationService.Close(this);
                       }));
            }
        }

        private MvxCommand _closeCommand;

        public override ICommand CloseCommand
        {
            // Closes through NavigationService; nothing is saved by this command itself.
            get { return _closeCommand ?? (_closeCommand = new MvxCommand(async () => { await NavigationService.Close(this); })); }
        }

        /// <summary>
        /// Read-only views close at once. When there are edits, the user chooses: confirming saves
        /// and blocks closing if the save fails, while declining allows the close and drops the
        /// edits.
        /// </summary>
        public override async Task<bool> CanClose()
        {
            if (CanEditView)
            {
                if (NeedUpdate())
                {
                    var choose = await UserInteractionService.ConfirmAsync(GetText("DataChangedText"));

                    if (choose)
                    {
                        var save = await SaveChanges();

                        if (!save)
                            return false;
                    }
                }
            }

            return true;
        }

        #endregion
    }
}
