/*
 * Backs a screen for creating or editing a city: its name, map coordinates and zoom, region and
 * active flag. Prepare reads the operation, city id and region id from the navigation parameter,
 * along with the edit permission. Initialize then either fixes the given region for a new city or
 * loads the stored city and the full region list from cache. A separate map screen can supply new
 * coordinates. Saving checks the name and location, calls the create or update service, and closes
 * the screen with the saved city; Initialize relies on the fields Prepare fills.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Core.ViewModels;
using welbeTra.Core.Common.Enums;
using welbeTra.Core.Common.Models;
using welbeTra.Core.Common.Models.ViewModelParameters;
using welbeTra.Core.Units.Cities.Entities;
using welbeTra.Core.Units.Cities.Mappers;
using welbeTra.Core.Units.Cities.Models;
using welbeTra.Core.Units.Cities.Services.Abstractions;
using welbeTra.Core.Units.Permissions.Abstractions;
using welbeTra.Core.Units.Permissions.Enums;
using welbeTra.Core.Units.Regions.DbViews;
using welbeTra.Core.Units.Regions.Services.Abstractions;
using welbeTra.Core.ViewModels.Abstract;
using welbeTra.Core.ViewModels.Map;

namespace welbeTra.Core.ViewModels.Units
{
    public class CityViewModel : BaseViewModel
    {
        private readonly ICityCacheService _cityCacheService;
        private readonly ICitiesOperationService _citiesOperationService;
        private readonly IRegionCacheService _regionCacheService;
        private readonly IPermissionService _permissionService;

	    /// <summary>
	    /// Filled in Prepare; when editing, _regionId is later replaced by the region stored on the
	    /// city.
	    /// </summary>
	    private string _cityId;
        private string _regionId;
		private Operation _operation;

	    /// <summary>
	    /// Starts as an empty list so a create screen opened without a region id still binds to a
	    /// list.
	    /// </summary>
	    private List<RegionView> _regionsItemsSource = new List<RegionView>();
        public CityViewModel(
			ICityCacheService cityCacheService,
			ICitiesOperationService citiesOperationService,
            IRegionCacheService regionCacheService,
            IPermissionService permissionService
		)
		{
		    _cityCacheService = cityCacheService;
			_citiesOperationService = citiesOperationService;
            _regionCacheService = regionCacheService;
            _permissionService = permissionService;
        }

		public override void Prepare(ViewModelParameter parameter)
		{
			base.Prepare(parameter);

            // Read once here, so a permission change while the screen is open has no effect on it.
            CanEditView = _permissionService.CanEditData(DataItem.Cities);

			var vmParam = parameter.Deserialize<CityViewModelParameter>();

			_operation = vmParam.Operation;
			_cityId = vmParam.Id;
		    _regionId = vmParam.RegionId;
		}

		public override async Task Initialize()
		{
			await base.Initialize();
			
			// A new city has nothing to load. If a region id was passed, that region becomes the
			// only choice; otherwise the list stays empty and SelectedRegion stays null. Either
			// way the region picker is locked.
			if (_operation == Operation.Create)
			{
			    if (!string.IsNullOrEmpty(_regionId))
			    {
			        SelectedRegion = await _regionCacheService.GetRegionView(_regionId);
			        RegionsItemsSource = new List<RegionView>
			        {
			            SelectedRegion
			        };
                }

                CanChangeRegion = false;
			    return;
			}

		    CanChangeRegion = true;

			var entity = await _cityCacheService.GetCity(_cityId);
		    Name = entity.NameUa;
		    Lat = entity.Lat;
		    Lon = entity.Lon;
		    Zoom = entity.Zoom;

		    IsActiveData.SetIsActive(entity.IsActive);

		    // The stored region wins over any region id in the parameter, so the selection matches
		    // the saved data.
		    _regionId = entity.RegionId;

		    RegionsItemsSource = await _regionCacheService.GetRegionViews();
		    // If the stored region is not in the cached list, SelectedRegion stays null and a
		    // later save sends a null RegionId.
		    SelectedRegion = RegionsItemsSource.FirstOrDefault(x => x.Id == _regionId);
        }

		/// <summary>
		/// Built on read from the three values, for example Lat 50.45, Lon 30.52, Zoom 10 gives
		/// "50.45; 30.52; 10"; the doubles are formatted with the current culture.
		/// </summary>
		public string Location
		{
			get { return $"{Lat}; {Lon}; {Zoom}"; }
		}

	    private bool _canChangeRegion;

	    public bool CanChangeRegion
	    {
	        get { return _canChangeRegion; }
	        set { SetProperty(ref _canChangeRegion, value); }
	    }

	    private string _name;

		public string Name
		{
			get { return _name; }
			set { SetProperty(ref _name, value); }
		}

	    private RegionView _selectedRegion;

		public RegionView SelectedRegion
		{
			get { return _selectedRegion; }
			set { SetProperty(ref _selectedRegion, value); }
		}

        public List<RegionView> RegionsItemsSource
        {
            get { return _regionsItemsSource; }
            set { SetProperty(ref _regionsItemsSource, value); }
        }
        
	    private double _lat;

		public double Lat
		{
			get { return _lat; }
			set
			{
				// Location has no backing field or setter, so each coordinate setter raises its
				// change for it.
				SetProperty(ref _lat, value);
				RaisePropertyChanged(() => Location);
			}
		}

	    private double _lon;

		public double Lon
		{
			get { return _lon; }
			set
			{
				SetProperty(ref _lon, value);
				RaisePropertyChanged(() => Location);
			}
		}

	    private int _zoom;

		public int Zoom
		{
			get { return _zoom; }
			set
			{
				SetProperty(ref _zoom, value);
				RaisePropertyChanged(() => Location);
			}
		}

	    /// <summary>
	    /// Created up front so Initialize can call SetIsActive without a null check; a new city
	    /// keeps the default state.
	    /// </summary>
	    private IsActiveData _isActiveData = new IsActiveData();

	    public IsActiveData IsActiveData
	    {
	        get { return _isActiveData; }
	        set { SetProperty(ref _isActiveData, value); }
	    }
        
		private MvxAsyncCommand _showMapCommand;

		/// <summary>
		/// Built on first access and reused afterwards.
		/// </summary>
		public IMvxAsyncCommand ShowMapCommand => _showMapCommand
		                                          ?? (_showMapCommand = new MvxAsyncCommand(async () =>
		                                          {
		                                              // Sends the current coordinates so the map opens at
		                                              // them. If the map screen returns no result, or the
		                                              // result does not deserialize, the coordinates stay
		                                              // as they were.
		                                              var vm = await NavigationService.Navigate<ChoosePointViewModel, ViewModelParameter, ViewModelResult>(
		                                                  new ViewModelParameter(new LocationParameter()
		                                                  {
		                                                      Lat = Lat,
		                                                      Zoom = Zoom,
		                                                      Lon = Lon,
		                                                  }));
		                                              var res = vm?.Deserialize<LocationParameter>();
		                                              if (res != null)
		                                              {
		                                                  // Set through the properties so Location is raised
		                                                  // for each one.
		                                                  Lat = res.Lat;
		                                                  Lon = res.Lon;
		                                                  Zoom = res.Zoom;
		                                              }
		                                          }));

		private MvxAsyncCommand _saveCommand;

		public IMvxAsyncCommand SaveCommand => _saveCommand
		                                       ?? (_saveCommand = new MvxAsyncCommand(async () =>
		                                       {
		                                           // Both checks run before the busy wrapper, so an
		                                           // invalid form only shows an alert and sends nothing
		                                           // to the server.
		                                           if (string.IsNullOrWhiteSpace(Name))
		                                           {
		                                               await AsyncAlertFromResources("EmptyNameErrorText");
		                                               return;
		                                           }
		                                           // The coordinates default to 0, so a new city saved
		                                           // without picking a point (Lat 0, Lon 0) gets the
		                                           // location error; a zero in either value alone is
		                                           // enough.
		                                           if (Lat == 0 || Lon == 0)
		                                           {
		                                               await AsyncAlertFromResources("ChooseLocationErrorText");
		                                               return;
		                                           }

		                                           await ServerCommandWrapperService.ServerCommandWrapperWithBusy(async () =>
		                                           {
		                                               // Id comes from the navigation parameter; RegionId
		                                               // is null when no region is selected.
		                                               var entity = new City
		                                               {
                                                           Id = _cityId,
		                                                   NameUa = Name,
		                                                   Latitude = Lat,
		                                                   Longitude = Lon,
		                                                   Zoom = Zoom,
		                                                   RegionId = SelectedRegion?.Id,
		                                                   IsActive = IsActiveData.IsActive,
		                                               };

		                                               if (_operation == Operation.Create)
		                                               {
		                                                   var result = await _citiesOperationService.CreateCity(entity);
		                                                   // Result holds a resource key for the error alert on
		                                                   // failure and the new city id on success.
		                                                   if (!result.OperationSucceeded)
		                                                   {
		                                                       await AsyncAlertFromResources(result.Result);
		                                                       return;
		                                                   }
		                                                   // Stores the id returned by the service so the city
		                                                   // handed back to the caller carries it.
		                                                   entity.Id = result.Result;
		                                               }
		                                               else
		                                               {
		                                                   var result = await _citiesOperationService.UpdateCity(entity);
		                                                   if (!result.OperationSucceeded)
		                                                   {
		                                                       await AsyncAlertFromResources(result.Result);
			                                               	   return;
		                                                   }
		                                               }
		                                               // Reached only after a successful create or update,
		                                               // because each failure path returns first; ToEntity
		                                               // converts the city for the caller.
		                                               await NavigationService.Close(this, new ViewModelResult(entity.ToEntity()));
		                                           });

		                                       }));
	}
}
