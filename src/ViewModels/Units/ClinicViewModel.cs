/*
 * Creates or edits a single clinic record. Prepare stores the operation, the clinic id and the
 * edit permission. Initialize then loads the regions and, unless the operation is Create, the
 * clinic's fields together with its city and that city's region. Choosing a region clears the city
 * and reloads the city list. The save and close commands compare the current fields with the
 * loaded clinic, or with empty values on create, and SaveChanges validates the input, sends a
 * Clinic to the operation service and, on success, replaces the held clinic entity.
 */
using System;
using System.Linq;
using welbeTra.Core.Common.Abstractions;
using welbeTra.Core.Common.Enums;
using welbeTra.Core.Helpers;
using welbeTra.Core.Resources;
using welbeTra.Core.ViewModels.Abstract;
using System.Threading.Tasks;
using welbeTra.Core.Common.Models;
using welbeTra.Core.PlatformAbstractions;
using welbeTra.Core.Units.Cities.Collections;
using welbeTra.Core.Units.Cities.Comparers;
using welbeTra.Core.Units.Cities.Entities;
using welbeTra.Core.Units.Cities.Models;
using welbeTra.Core.Units.Cities.Services.Abstractions;
using welbeTra.Core.Units.Clinics.Entities;
using welbeTra.Core.Units.Clinics.Mappers;
using welbeTra.Core.Units.Clinics.Models;
using welbeTra.Core.Units.Clinics.Services.Abstractions;
using welbeTra.Core.Units.Permissions.Abstractions;
using welbeTra.Core.Units.Permissions.Enums;
using welbeTra.Core.Units.Regions.Collections;
using welbeTra.Core.Units.Regions.Comparers;
using welbeTra.Core.Units.Regions.Entities;
using welbeTra.Core.Units.Regions.Models;
using welbeTra.Core.Units.Regions.Services.Abstractions;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;

namespace welbeTra.Core.ViewModels.Units
{
    public class ClinicViewModel : BaseViewModel
    {
        private readonly IRegionCacheService _regionCacheService;
        private readonly ICityCacheService _cityCacheService;
        private readonly IClinicOperationService _clinicOperationService;
        private readonly IClinicCacheService _clinicCacheService;
        private readonly IPermissionService _permissionService;

        private string _clinicId;
        private Operation _operation;
        private ClinicEntity _clinic;
        /// <summary>
        /// Region of the clinic's city at load time; CheckFields compares the selected region
        /// against it, since the clinic entity itself holds only CityId.
        /// </summary>
        private string _initialRegionId;
        /// <summary>
        /// Created up front so that Initialize's SetIsActive call and CheckFields' IsActive reads
        /// work in create mode too.
        /// </summary>
        private IsActiveData _isActiveData = new IsActiveData();
		private string _name;
        private string _address;
        private string _phone;
        private string _comment;
        private bool _hasRegion;
        private RegionCollection _regions;
        private RegionPOCO _selectedRegion;
        private CityCollection _cities;
        private CityPOCO _selectedCity;
		
        public ClinicViewModel(IRegionCacheService regionCacheService, 
                               ICityCacheService cityCacheService,
                               IClinicOperationService clinicOperationService, 
                               IClinicCacheService clinicCacheService, 
                               IPermissionService permissionService)
        {
            _regionCacheService = regionCacheService;
            _cityCacheService = cityCacheService;
            _clinicOperationService = clinicOperationService;
            _clinicCacheService = clinicCacheService;
            _permissionService = permissionService;
        }

        protected override void RefreshLocale()
        {
            Title = Translator.GetText("ClinicTitle");
            base.RefreshLocale();
        }

        public override void Prepare(ViewModelParameter parameter)
        {
            base.Prepare(parameter);

            // CanClose skips the unsaved-changes prompt entirely when this is false.
            CanEditView = _permissionService.CanEditData(DataItem.Clinics);

            var model = parameter.Deserialize<ViewModelOperationParameter>();
            _operation = model.Operation;
            _clinicId = model.Id;
        }

        public override async Task Initialize()
        {
            var regions = await _regionCacheService.GetRegions();
            // Regions must be filled before the clinic loads, because the region lookup below
            // searches this collection.
            Regions = new RegionCollection(regions, RegionComparer.Instance);
            // Every operation other than Create loads the clinic; on create _clinic stays null,
            // which switches CheckFields into its empty-form check.
            if (_operation != Operation.Create)
            {
                _clinic = await _clinicCacheService.GetClinic(_clinicId);
                Name = _clinic.Name;
                Address = _clinic.Address;
                // The phone is normalized the same way CheckFields normalizes it, so an untouched
                // phone does not count as a change.
                Phone = _clinic.Phone.RawPhoneNumber();
                Comment = _clinic.Comment;
                IsActiveData.SetIsActive(_clinic.IsActive);
                if (!string.IsNullOrEmpty(_clinic.CityId))
                {
                    var departmentCity = await _cityCacheService.GetCity(_clinic.CityId);
                    if(departmentCity != null)
                    {
                        // When the city lookup returns null, no region or city is selected and
                        // _initialRegionId stays null.
                        _initialRegionId = departmentCity.RegionId;
                        // The backing field is set directly to bypass the SelectedRegion setter,
                        // which would clear the city and start an unawaited city load; here the
                        // load is awaited so Cities is filled before the city is picked below.
                        _selectedRegion = Regions?.FirstOrDefault(x => x.Id == departmentCity.RegionId);
                        RaisePropertyChanged(() => SelectedRegion);
                        await InitCities();
                        SelectedCity = Cities?.FirstOrDefault(x => x.Id == _clinic.CityId);
                    }
                }
            }
        }
		
		public IsActiveData IsActiveData
		{
			get => _isActiveData;
			set => SetProperty(ref _isActiveData, value);
		}
        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }
        public string Address
        {
            get => _address;
            set => SetProperty(ref _address, value);
        }
        public string Phone
        {
            get => _phone;
            set => SetProperty(ref _phone, value);
        }
        public string Comment
        {
            get => _comment;
            set => SetProperty(ref _comment, value);
        }
        /// <summary>
        /// Set to true by InitCities after a successful city load and not reset to false anywhere
        /// in this class.
        /// </summary>
        public bool HasRegion
        {
            get => _hasRegion;
            set => SetProperty(ref _hasRegion, value);
        }
        public RegionCollection Regions
        {
            get => _regions;
            set => SetProperty(ref _regions, value);
        }
        public RegionPOCO SelectedRegion
        {
            get => _selectedRegion;
            set
            {
                // SetProperty returns true only when the region actually changes, so the city is
                // cleared only then. The city load runs in every case and is not awaited, which
                // means the list refreshes in the background.
                if (SetProperty(ref _selectedRegion, value))
                    SelectedCity = null;
                InitCities();
            }
        }
        public CityCollection Cities
        {
            get => _cities;
            set => SetProperty(ref _cities, value);
        }
        public CityPOCO SelectedCity
        {
            get => _selectedCity;
            set => SetProperty(ref _selectedCity, value);
        }

        /// <summary>
        /// Replaces Cities with the selected region's cities and sets HasRegion. With no region or
        /// an empty region id, nothing changes. Any exception that leaves the wrapper is logged and
        /// swallowed, so callers never see a failure.
        /// </summary>
        private async Task InitCities()
        {
            try 
            {
                if(!string.IsNullOrEmpty(SelectedRegion?.Id)) {
                    await ServerCommandWrapperService.ServerCommandWrapperParallel(async () => {
                        var cities = await _cityCacheService.GetCitiesForRegion(SelectedRegion.Id);
                        Cities = new CityCollection(cities, CityComparer.Instance);
                        HasRegion = true;
                    });
                    
                }
            } 
            catch(Exception ex) 
            {
                Mvx.Resolve<ILoggerService>().LogException(ex);
            }
        }
        /// <summary>
        /// Used by both SaveCommand and CanClose to decide whether a save or a prompt is needed.
        /// </summary>
        private bool NeedUpdate()
        {
            return CheckFields();
        }
        private bool CheckFields()
        {
            if(_clinic != null)
            {
                // In edit mode, any field that differs from the loaded clinic counts as a change.
                // For example, if the user switches from region R to another region and back to R,
                // the region matches again, but the city was cleared by the switch, so
                // SelectedCity?.Id (null) no longer equals CityId and a change is still reported.
                return  Name != _clinic.Name ||
                        Comment != _clinic.Comment ||
                        Phone.RawPhoneNumber() != _clinic.Phone.RawPhoneNumber() ||
                        Address != _clinic.Address ||
                        SelectedRegion?.Id != _initialRegionId ||
                        SelectedCity?.Id != _clinic.CityId ||
                        _clinic.IsActive != IsActiveData.IsActive;
            }

            // In create mode, any non-blank field or an active flag counts as entered data. A name
            // of only spaces and nothing else gives false, so the form closes without a prompt.
            return  !string.IsNullOrWhiteSpace(Name) ||
                    !string.IsNullOrWhiteSpace(Comment) ||
                    !string.IsNullOrWhiteSpace(Phone) ||
                    !string.IsNullOrWhiteSpace(Address) ||
                    !string.IsNullOrWhiteSpace(SelectedRegion?.Id) ||
                    !string.IsNullOrWhiteSpace(SelectedCity?.Id) ||
                    IsActiveData.IsActive;
        }
        /// <summary>
        /// Checks name, region and city in that order; the first failure shows its alert and
        /// returns false without calling the server. It returns true only when the operation
        /// service reports success.
        /// </summary>
        private async Task<bool> SaveChanges()
        {
            if(string.IsNullOrWhiteSpace(Name))
            {
                await AsyncAlertFromResources("EmptyNameErrorText");
                return false;
            }
            if(SelectedRegion == null)
            {
                await AsyncAlertFromResources("RegionNotSelectedText");
                return false;
            }
            if(SelectedCity == null)
            {
                await AsyncAlertFromResources("CityNotSelectedText");
                return false;
            }
            
            // Captured by the lambda; it stays false unless the body reaches the success line
            // below.
            var saveResult = false;
            await ServerCommandWrapperService.ServerCommandWrapperWithBusy(async () => {
                    var clinic = new Clinic()
                    {
                        Id = _clinicId,
                        Name = Name,
                        Phone = Phone.RawPhoneNumber(),
                        Comment = Comment,
                        Address = Address,
                        CityId = SelectedCity?.Id,
                        IsActive = IsActiveData.IsActive
                    };

                    // Each save attempt in create mode draws a fresh Guid; in edit mode the id
                    // from Prepare is kept.
                    if (_operation == Operation.Create)
                    {
                        clinic.Id = Guid.NewGuid().ToString();
                    }

                    var clinicSaveResult = await _clinicOperationService.SaveClinic(clinic);
                    if (!clinicSaveResult.OperationSucceeded)
                    {
                        // The service's Result text is used as the resource key for the alert.
                        await AsyncAlertFromResources(clinicSaveResult.Result);

                        return;
                    }

                    saveResult = true;
                    // Later NeedUpdate checks compare against the data just saved, and SaveCommand
                    // returns this entity to the caller.
                    _clinic = clinic.ToEntity();
                }
            );
            
            return saveResult;
        }
        /// <summary>
        /// Replaces Phone with the normalized clipboard text when the clipboard read succeeds;
        /// otherwise Phone keeps its value. The command is built once and cached in _insertCommand.
        /// </summary>
        public IMvxAsyncCommand<string> InsertCommand
        {
            get
            {
                return _insertCommand ?? (_insertCommand = new MvvmCross.Core.ViewModels.MvxAsyncCommand<string>(
                    async item =>
                    {
                        var clipboardText = Mvx.Resolve<IPlatformService>().TryGetTextFromClipboard();

                        if (clipboardText.OperationSucceeded)
                        {
                            Phone = clipboardText.Result.RawPhoneNumber();
                        }
                    }));
            }
        }
        public IMvxAsyncCommand SaveCommand
        {
            get
            {
                return _saveCommand ?? (_saveCommand = new MvvmCross.Core.ViewModels.MvxAsyncCommand(
                    async () =>
                    {
                        // An edit with no changes closes without saving and without a result.
                        // Creating, or editing with changes, goes through SaveChanges; on failure
                        // the screen stays open with the alert shown, so a create with an empty
                        // form gets the empty-name alert.
                        if(_operation == Operation.Update && !NeedUpdate())
                        {
                            await NavigationService.Close(this);
                        }
                        else
                        {
                            var result = await SaveChanges();
                            if(result)
                            {
                                // The saved clinic goes back to the caller (the doctor screen links it).
                                await NavigationService.Close(this, new ViewModelResult(_clinic));
                            }
                        }
                    }));
            }
        }
        /// <summary>
        /// Lazily created command instances, built on first access of their properties.
        /// </summary>
        MvxAsyncCommand<string> _insertCommand;
        MvxAsyncCommand _saveCommand;
        MvxCommand _closeCommand;
         /// <summary>
         /// Closes only when CanClose allows it, so unsaved changes get the confirm-and-save flow
         /// first.
         /// </summary>
         public override System.Windows.Input.ICommand CloseCommand
        {
            get
            {
                return _closeCommand ?? (_closeCommand = new MvvmCross.Core.ViewModels.MvxCommand(
                    async () =>
                    {
                        var result = await CanClose();
                        if(result)
                        {
                            await NavigationService.Close(this);
                        }
                    }));
            }
        }
        
        /// <summary>
        /// Allows closing when the user cannot edit, nothing changed, or the user declines saving,
        /// in which case the edits are discarded. If the user confirms, closing proceeds only when
        /// SaveChanges succeeds, so a failed validation keeps the screen open.
        /// </summary>
        public override async Task<bool> CanClose()
        {
            if(!CanEditView)
                return true;
                
            if(!NeedUpdate())
                return true;
            
            var result = await UserInteractionService.ConfirmAsync(GetText("DataChangedText"));
            
            if(!result)
                return true;
                
            var saveResult = await SaveChanges();
            
            return saveResult;
        }
    }
}
