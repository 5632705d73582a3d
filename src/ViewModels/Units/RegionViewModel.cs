/*
 * A view model for creating or editing a region. Prepare reads the operation and region id from
 * the navigation parameter. Initialize then loads the stored region and its cities, except when
 * creating. The region record loaded there is the baseline the save and close paths compare
 * against to decide whether anything changed. Saving checks the name and location first, then
 * creates or updates the region together with the ids of its listed cities. The city list is kept
 * in step by hub events and by EditCityMessage messages, which open the city editor and merge its
 * result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http.Headers;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using MvvmCross.Core.Navigation;
using MvvmCross.Core.ViewModels;
using welbeTra.Core.Common.Enums;
using welbeTra.Core.Common.Models;
using welbeTra.Core.Common.Models.Messages;
using welbeTra.Core.Common.Models.ViewModelParameters;
using welbeTra.Core.Resources;
using welbeTra.Core.Units.Cities.Collections;
using welbeTra.Core.Units.Cities.Comparers;
using welbeTra.Core.Units.Cities.Entities;
using welbeTra.Core.Units.Cities.Models;
using welbeTra.Core.Units.Cities.Services.Abstractions;
using welbeTra.Core.Units.Permissions.Abstractions;
using welbeTra.Core.Units.Permissions.Enums;
using welbeTra.Core.Units.Regions.Entities;
using welbeTra.Core.Units.Regions.Models;
using welbeTra.Core.Units.Regions.Services.Abstractions;
using welbeTra.Core.ViewModels.Abstract;
using welbeTra.Core.ViewModels.Map;

namespace welbeTra.Core.ViewModels.Units
{
    public class RegionViewModel : BaseViewModel
    {
        #region Fields and constructor

        private readonly IRegionCacheService _regionCacheService;
        private readonly IRegionOperationService _regionOperationService;
        private readonly ICityCacheService _cityCacheService;
        private readonly Common.Abstractions.INotificationHubService _notificationHubService;
        private readonly IPermissionService _permissionService;

        //Parameters
        private string _regionId;
        /// <summary>
        /// Set from the navigation parameter. After a successful create it is switched to Update,
        /// so later saves on this screen update instead of creating again.
        /// </summary>
        private Operation _operation;
        
        //Data
        private RegionEntity _region;
        private List<CityEntity> _cities;

        private string _name;
        private double _lat;
        private double _lon;
        private int _zoom;

        /// <summary>
        /// Starts empty so the bindings have a list in create mode. Initialize replaces the whole
        /// instance instead of filling it.
        /// </summary>
        private CityCollection _citiesForRegion = new CityCollection(CityComparer.Instance);
        private CityPOCO _selectedCityWithotRegion;
        private IsActiveData _isActiveData = new IsActiveData();

        //Commands
        private IMvxAsyncCommand _addNewCityCommand;
        private IMvxAsyncCommand _showMapCommand;
        private IMvxAsyncCommand _saveCommand;
        private IMvxCommand _closeCommand;

        public RegionViewModel(
            IRegionCacheService regionCacheService,
            IRegionOperationService regionOperationService,
            ICityCacheService cityCacheService,
            Common.Abstractions.INotificationHubService notificationHubService,
            IPermissionService permissionService)
        {
            _regionCacheService = regionCacheService;
            _regionOperationService = regionOperationService;
            _cityCacheService = cityCacheService;
            _notificationHubService = notificationHubService;
            _permissionService = permissionService;

            // The handler keeps this view model reachable from the hub service until OnDestroy
            // removes it.
            _notificationHubService.OnCitiesChanged += CitiesChanged;

            // The token goes into Subscriptions. Each EditCityMessage opens the city editor for
            // that city id through EditCityOnRegion.
            Subscriptions.Add(Messenger.Subscribe<EditCityMessage>(async msg =>
            {
                await EditCityOnRegion(msg.CityId);
            }));
        }

        /// <summary>
        /// Decides the whole batch from its first entity only. If that entity has another RegionId,
        /// only its id is removed and the rest of the batch is ignored. Otherwise every entity is
        /// handed to HandleRange. Example: with _regionId "r1", the batch [A in r1, B in r2] goes
        /// wholly to HandleRange.
        /// </summary>
        private void CitiesChanged(object sender, IEnumerable<CityEntity> cities)
        {
            // A null or empty batch changes nothing.
            if (cities == null || !cities.Any()) return;

            var entity = cities.FirstOrDefault();
            if (entity?.RegionId != _regionId)
            {
                CitiesForRegion.Remove(new List<string> { entity?.Id });
                return;
            }
            CitiesForRegion.HandleRange(cities);
        }

        #endregion

        protected override void RefreshLocale()
        {
            Title = Translator.GetText("RegionTitle");

            base.RefreshLocale();
        }

        public override void Prepare(ViewModelParameter parameter)
        {
            base.Prepare(parameter);

            // Kept for CanClose, which skips the unsaved-changes prompt when the user may not edit
            // regions.
            CanEditView = _permissionService.CanEditData(DataItem.Regions);

            // The parameter must hold a ViewModelOperationParameter. Its Id is used as the region
            // id for loading and saving.
            var param = parameter.Deserialize<ViewModelOperationParameter>();
            _operation = param.Operation;
            _regionId = param.Id;
        }

        public override async Task Initialize()
        {
            await ServerCommandWrapperService.ServerCommandWrapperParallel(async () =>
            {
                // In create mode nothing is loaded and _region stays null. CheckFields then treats
                // any entered value as a change.
                if (_operation == Operation.Create)
                    return;

                _region = await _regionCacheService.GetRegion(_regionId);
                // Copies the loaded values into the bound properties. _region itself is kept
                // unchanged as the baseline for change detection.
                Name = _region.NameUa;
                Lat = _region.Lat;
                Lon = _region.Lon;
                Zoom = _region.Zoom;
                IsActiveData.SetIsActive(_region.IsActive);

                _cities = await _cityCacheService.GetCitiesForRegion(_regionId);
                // Assigning through the setter raises a change for the new collection instance.
                CitiesForRegion = new CityCollection(_cities
                    .Select(x => new CityPOCO(x)),
                    CityComparer.Instance);
            });
        }

        #region Properties

        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }

        public double Lat
        {
            get => _lat;
            set
            {
                SetProperty(ref _lat, value);
                // Location is raised on every set, even when SetProperty found the value
                // unchanged. The same holds for Lon and Zoom.
                RaisePropertyChanged(() => Location);
            }
        }

        public double Lon
        {
            get => _lon;
            set
            {
                SetProperty(ref _lon, value);
                RaisePropertyChanged(() => Location);
            }
        }

        public int Zoom
        {
            get => _zoom;
            set
            {
                SetProperty(ref _zoom, value);
                RaisePropertyChanged(() => Location);
            }
        }

        public CityCollection CitiesForRegion
        {
            get => _citiesForRegion;
            set => SetProperty(ref _citiesForRegion, value);
        }

        public CityPOCO SelectedCityWithotRegion
        {
            get => _selectedCityWithotRegion;
            set => SetProperty(ref _selectedCityWithotRegion, value);
        }

        /// <summary>
        /// Built with the current culture's number format. Example: Lat 50.45, Lon 30.52, Zoom 10
        /// gives "50.45; 30.52; 10" where the decimal separator is a dot.
        /// </summary>
        public string Location => $"{Lat}; {Lon}; {Zoom}";

        public IsActiveData IsActiveData
        {
            get => _isActiveData;
            set => SetProperty(ref _isActiveData, value);
        }

        #region private methods

        //Navigation

        private async Task EditCityOnRegion(string cityId)
        {
            await ServerCommandWrapperService.ServerCommandWrapperWithBusy(async () =>
            {
                // Only cities already in this region's list are opened. A message for any other id
                // does nothing.
                var city = CitiesForRegion.FirstOrDefault(x => x.Id == cityId);
                if (city != null)
                {
                    // Редактировать существующее
                    var result = await NavigationService.Navigate<CityViewModel, ViewModelParameter, ViewModelResult>(
                        new ViewModelParameter(new ViewModelOperationParameter
                        {
                            Operation = Operation.Update,
                            Id = cityId
                        }));

                    // A null result, such as the editor closing without one, leaves the list as it
                    // is. A city whose RegionId no longer matches is removed; otherwise it is
                    // merged through HandleRange.
                    var cityResult = result?.Deserialize<CityEntity>();
                    if (cityResult != null)
                    {
                        if (cityResult.RegionId != _regionId)
                        {
                            CitiesForRegion.Remove(new List<string> { cityResult.Id });
                        }
                        else
                        {
                            CitiesForRegion.HandleRange(new[] { cityResult });
                        }
                    }
                }
            });
        }

        private bool NeedUpdate()
        {
            return CheckFields();
        }

        private bool CheckFields()
        {
            // With no loaded region, any non-blank name or non-zero coordinate or zoom counts as a
            // change. Example: only Zoom set to 5 returns true.
            if (_region == null)
            {
                return !string.IsNullOrWhiteSpace(Name) ||
                       Lon != 0 ||
                       Lat != 0 ||
                       Zoom != 0;
            }

            // The doubles are compared exactly, so any difference from the loaded values, however
            // small, counts as a change.
            var fieldsChanged = _region.Lat != Lat ||
                                _region.Lon != Lon ||
                                _region.Zoom != Zoom ||
                                _region.NameUa != Name;

            var activeChanged = _region.IsActive != IsActiveData.IsActive;

            return fieldsChanged || activeChanged;
        }

        private async Task<bool> SaveChanges()
        {
            // Both checks run before any server call. A Lat or Lon of exactly 0 is treated as no
            // location chosen.
            if (string.IsNullOrWhiteSpace(Name))
            {
                await AsyncAlertFromResources("EmptyNameErrorText");
                return false;
            }

            if (Lat == 0 || Lon == 0)
            {
                await AsyncAlertFromResources("ChooseLocationErrorText");
                return false;
            }

            // Captured by the lambda below. It stays false unless the create or update call
            // reports success.
            bool saveResult = false;

            await ServerCommandWrapperService.ServerCommandWrapperWithBusy(async () =>
            {
                var region = new Region
                {
                    Id = _regionId,
                    NameUa = Name,
                    Lat = Lat,
                    Lon = Lon,
                    Zoom = Zoom,
                    IsActive = IsActiveData.IsActive,
                    CityIds = CitiesForRegion?.Select(x => x.Id).ToList()
                };

                if (_operation == Operation.Create)
                {
                    var resultCreate = await _regionOperationService.CreateRegion(region);
                    // On failure, Result is used as a resource key for the alert. On success, it
                    // is taken as the new region's id.
                    if (!resultCreate.OperationSucceeded)
                        await AsyncAlertFromResources(resultCreate.Result);
                    else
                    {
                        // Switching to Update with the new id lets AddNewCityCommand pass a real
                        // RegionId and makes further saves call UpdateRegion.
                        _operation = Operation.Update;
                        _regionId = resultCreate.Result;
                        saveResult = true;
                    }
                }
                else
                {
                    var resultUpdate = await _regionOperationService.UpdateRegion(region);
                    if (!resultUpdate.OperationSucceeded)
                        await AsyncAlertFromResources(resultUpdate.Result);
                    else
                        saveResult = true;

                }
            });

            return saveResult;
        }

        #endregion

        #region Commands

        // Создать город
        public IMvxAsyncCommand AddNewCityCommand => _addNewCityCommand ?? (_addNewCityCommand = new MvxAsyncCommand(async () =>
        {
            await ServerCommandWrapperService.ServerCommandWrapperParallel(async () =>
            {
                // A new region must be saved before a city can reference its id. If the user
                // declines the prompt or the save fails, the city editor is not opened.
                if (_operation == Operation.Create)
                    if (!await UserInteractionService.ConfirmAsync(GetText("CreateRegionAlertTex")) || !await SaveChanges())
                        return;

                // No result is read back here, so this command does not update CitiesForRegion
                // itself.
                await NavigationService.Navigate<CityViewModel, ViewModelParameter>(new ViewModelParameter(new CityViewModelParameter 
                    {
                        Operation = Operation.Create, 
                        RegionId = _regionId
                    }
                ));
            });
        }));

        public IMvxAsyncCommand ShowMapCommand => _showMapCommand ?? (_showMapCommand = new MvxAsyncCommand(async () =>
        {
            await ServerCommandWrapperService.ServerCommandWrapperParallel(async () =>
            {
                // The picker starts from the current values. A null or undeserializable result, as
                // on cancel, leaves them unchanged.
                var result = await NavigationService.Navigate<ChoosePointViewModel, ViewModelParameter, ViewModelResult>(new ViewModelParameter(new LocationParameter
                {
                    Lat = Lat,
                    Zoom = Zoom,
                    Lon = Lon
                }));

                var res = result?.Deserialize<LocationParameter>();
                if (res != null)
                {
                    // Each of these three assignments raises Location again.
                    Lat = res.Lat;
                    Lon = res.Lon;
                    Zoom = res.Zoom;
                }
            });
        }));

        public IMvxAsyncCommand SaveCommand => _saveCommand ?? (_saveCommand = new MvxAsyncCommand(async () =>
        {
            // In create mode a save is always attempted, so validation alerts appear even when
            // nothing was entered. In update mode an unchanged region closes without a server
            // call.
            if (_operation != Operation.Update || NeedUpdate())
            {
                if (await SaveChanges())
                    await NavigationService.Close(this);
            }
            else
                await NavigationService.Close(this);
        }));

        /// <summary>
        /// Closing with unsaved changes: if the user confirms, the command saves and closes the
        /// screen when the save succeeds. If the save fails, the screen stays open.
        /// If they decline, the changes are dropped and the screen closes.
        /// </summary>
        public override ICommand CloseCommand => _closeCommand ?? (_closeCommand = new MvxCommand(async () =>
        {
            if (NeedUpdate())
            {
                var result = await UserInteractionService.ConfirmAsync(GetText("DataChangedText"));

                if (result)
                {
                    if (await SaveChanges())
                        await NavigationService.Close(this);
                    return;
                }
            }

            // Reached when nothing changed or the user declined to save.
            await NavigationService.Close(this);
        }));

        public override async Task<bool> CanClose()
        {
            // Short-circuit order: closing is allowed when the user cannot edit, nothing changed,
            // the user declines to save, or the save succeeds. It returns false only when the user
            // confirms and the save fails.
            if(!CanEditView || !NeedUpdate() || !await UserInteractionService.ConfirmAsync(GetText("DataChangedText")) || await SaveChanges())
                return true;

            return false;
        }

        public override void OnDestroy()
        {
            base.OnDestroy();

            // Detaches the hub handler attached in the constructor, so later city events no longer
            // reach this view model.
            _notificationHubService.OnCitiesChanged -= CitiesChanged;
        }
        #endregion
        #endregion
    }
}
