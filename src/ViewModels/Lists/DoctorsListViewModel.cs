/*
 * Backs a paged, filterable list of doctors. Initialize loads the regions and the first page of
 * doctors, and LoadMore appends later pages. Changing the search text, region, city or active
 * filter restarts the list from offset zero through Search, and doctor-change notifications from
 * the hub are merged into the loaded list. The paging fields and ItemsSource are shared by
 * InitializeData, Search, LoadMore and DoctorsChanged, and each of them does its work while
 * holding _blocker. InitializeData has to run first: until then _canLoadMore is false and
 * ItemsSource is null, so LoadMore and notifications do nothing.
 */
using MvvmCross.Core.ViewModels;
using welbeTra.Core.Common.Abstractions;
using welbeTra.Core.Common.Enums;
using welbeTra.Core.Common.Models.ViewModelParameters;
using welbeTra.Core.ViewModels.Abstract;
using welbeTra.Core.ViewModels.Units;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using welbeTra.Core.Units.Doctors.Collections;
using welbeTra.Core.Units.Doctors.Comparers;
using welbeTra.Core.Units.Doctors.Models;
using welbeTra.Core.Units.Regions.Collections;
using welbeTra.Core.Units.Regions.Comparers;
using welbeTra.Core.Units.Regions.Models;
using welbeTra.Core.Units.Cities.Collections;
using welbeTra.Core.Units.Cities.Comparers;
using welbeTra.Core.Units.Cities.Models;
using System;
using System.Collections.Generic;
using welbeTra.Core.Common.Collections;
using welbeTra.Core.Units.Cities.Services.Abstractions;
using welbeTra.Core.Units.Doctors.DbViews;
using welbeTra.Core.Units.Doctors.Services.Abstractions;
using welbeTra.Core.Units.Regions.Services.Abstractions;
using welbeTra.Core.Common.Extensions;

namespace welbeTra.Core.ViewModels.Lists
{
    public class DoctorsListViewModel : BaseViewModel
    {

        private readonly INotificationHubService _notificationHubService;
        private readonly IRegionCacheService _regionCacheService;
        private readonly ICityCacheService _cityCacheService;
        private readonly IDoctorCacheService _doctorCacheService;
        /// <summary>
        /// Page size for every doctor query: 60 rows per request.
        /// </summary>
        private int _currentLimit = 60;
        /// <summary>
        /// Offset of the next row to request. It is reset to 0 for a new list and moved forward by
        /// _currentLimit after each page.
        /// </summary>
        private int _currentOffset;
        /// <summary>
        /// True when the last page came back full, which means more rows may exist.
        /// </summary>
        private bool _canLoadMore;
        /// <summary>
        /// Initial count of 1, so only one load, search or notification merge changes the paging
        /// state and ItemsSource at a time.
        /// </summary>
        private readonly SemaphoreSlim _blocker = new SemaphoreSlim(1);
        /// <summary>
        /// Chooses whether LoadMore pages through GetDoctors or through SearchDoctors with the
        /// current filters. Search sets it to true and InitializeData does not reset it.
        /// </summary>
        private bool _isSearch;
        #region Constructor

        public DoctorsListViewModel(INotificationHubService notificationHubService,
                                    IRegionCacheService regionCacheService,
                                    ICityCacheService cityCacheService,
                                    IDoctorCacheService doctorCacheService)
        {
            #region Into

            _notificationHubService = notificationHubService;
            _regionCacheService = regionCacheService;
            _cityCacheService = cityCacheService;
            _doctorCacheService = doctorCacheService;

            #endregion
            // Pushes doctor changes into the list while the view model lives. OnDestroy removes
            // the handler so the hub stops calling into a destroyed view model.
            _notificationHubService
                .OnDoctorsChanged += DoctorsChanged;
        }
        #endregion

        #region Overrides

        protected override void RefreshLocale()
        {
            #region CreateElements

            Title = GetText("DoctorsTitle");

            #endregion

            base.RefreshLocale();
        }
        
        private async void DoctorsChanged(object sender, IEnumerable<DoctorView> doctors)
        {
            // A null or empty notification returns early without taking the semaphore.
            if (doctors == null || !doctors.Any()) return;
            // When SearchText is null, searchParts stays null and the text test passes for every
            // doctor.
            var searchParts = SearchText?.SearchWords();
            
            // Keeps the changed doctors that pass the current filters: the active state matches,
            // any search word appears in the name, last name, paternal name or phone, and the
            // region and city match when set. string.Contains is ordinal, so matching is
            // case-sensitive.
            var result = doctors
                .Where(x => x.IsActive == SelectedIsActive && (
                    searchParts == null ||
                    searchParts.Any(s => x.Name.Contains(s)) ||
                    searchParts.Any(s => x.LastName?.Contains(s) ?? false) ||
                    searchParts.Any(s => x.PaternalName?.Contains(s) ?? false) ||
                    searchParts.Any(s => x.Phone?.Contains(s) ?? false)) &&
                    (SelectedRegion == null || SelectedRegion.Id == x.RegionId) &&
                    (SelectedCity == null || SelectedCity.Id == x.CityId)).ToList();

            // Exact negation of the result filter (De Morgan), so each changed doctor lands in
            // only one of the two lists. Example: no search text, SelectedRegion "r1", and a
            // changed active doctor with RegionId "r2" fails the region test, so its Id goes here.
            var outResult = doctors
                .Where(x => x.IsActive != SelectedIsActive || !(
                    searchParts == null ||
                    searchParts.Any(s => x.Name.Contains(s)) ||
                    searchParts.Any(s => x.LastName?.Contains(s) ?? false) ||
                    searchParts.Any(s => x.PaternalName?.Contains(s) ?? false) ||
                    searchParts.Any(s => x.Phone?.Contains(s) ?? false)) ||
                    (SelectedRegion != null && SelectedRegion.Id != x.RegionId) ||
                    (SelectedCity != null && SelectedCity.Id != x.CityId)).Select(x => x.Id).ToList();
            
            await _blocker.WaitAsync().ConfigureAwait(false);
            try
            {
                // A notification that arrives before InitializeData has created the collection is
                // dropped.
                if (ItemsSource != null)
                {
                    // Doctors that no longer match are removed first. The matching ones are then
                    // handed to HandleRange, so a doctor edited out of the filter disappears from
                    // the list instead of staying.
                    ItemsSource.Remove(outResult);
                    ItemsSource.HandleRange(result);
                }
            }
            finally
            {
                _blocker.Release();
            }
        }


        public override async Task Initialize()
        {
            // Runs the loading on a thread-pool thread rather than the caller's context.
            await Task.Run(async () => await InitializeData());
        }

        #endregion

        #region Commands and methods

        private MvxAsyncCommand<DoctorPOCO> _selectionChangedCommand;
        /// <summary>
        /// Opens DoctorViewModel in Update mode for the tapped doctor's Id.
        /// </summary>
        public IMvxAsyncCommand<DoctorPOCO> SelectionChangedCommand =>
            _selectionChangedCommand ?? (_selectionChangedCommand = new MvxAsyncCommand<DoctorPOCO>(async item =>
                {
                    #region NavigateToDoctor

                    await ServerCommandWrapperService.ServerCommandWrapperParallel(async () =>
                    {
                        await NavigationService.Navigate<DoctorViewModel, ViewModelParameter>(
                            new ViewModelParameter(
                                new EditDoctorPatientOperationParameter
                                {
                                    Operation = Operation.Update,
                                    Id = item.Id
                                }));
                    });

                    #endregion
                }));

        private DoctorCollection _itemsSource;
        public DoctorCollection ItemsSource
        {
            get => _itemsSource;
            set => SetProperty(ref _itemsSource, value);
        }

        private bool _isLoading;
        public bool IsLoading
        {
            get => _isLoading;
            set => SetProperty(ref _isLoading, value);
        }

        private bool _isMoreLoading;
        public bool IsMoreLoading
        {
            get => _isMoreLoading;
            set => SetProperty(ref _isMoreLoading, value);
        }

        private MvxCommand _loadMore;
        /// <summary>
        /// Trace: after InitializeData the offset is 60, so the first call fetches rows 60 to 119
        /// and moves the offset to 120. If only 45 rows return, _canLoadMore becomes false and
        /// later calls return at the check below. If the total is exactly 120, one more call
        /// returns 0 rows and then paging stops.
        /// </summary>
        public MvxCommand LoadMore => _loadMore ?? (_loadMore = new MvxCommand(
        async () =>
        {
            #region LoadData

            await _blocker.WaitAsync().ConfigureAwait(false);
            IsMoreLoading = true;
            await ServerCommandWrapperService.ServerCommandWrapperParallelWithoutNotify(async () =>
            {
                // The check runs inside the wrapper and under the semaphore, so a Search that
                // resets paging is not interleaved with this read.
                if (!_canLoadMore)
                {
                    return;
                }

                List<DoctorView> result;
                if (!_isSearch)
                    result = await _doctorCacheService.GetDoctors(_currentLimit, _currentOffset);
                else
                    result = await _doctorCacheService.SearchDoctors(SearchText, _currentLimit, _currentOffset, SelectedRegion?.Id, SelectedCity?.Id, SelectedIsActive);

                _currentOffset += _currentLimit;
                ItemsSource.HandleRange(result);
                _canLoadMore = result.Count >= _currentLimit;
            });
            IsMoreLoading = false;
            _blocker.Release();

            #endregion
        }));

        /// <summary>
        /// Starts a fresh list for the given filters. Flags are set before the wait, and the
        /// collection is replaced, not merged, so earlier pages are discarded.
        /// </summary>
        private async void Search(string query, string regionId = null, string cityId = null, bool? isActive = null)
        {
            #region SearchDoctors

            _isSearch = true;
            _canLoadMore = true;
            await _blocker.WaitAsync().ConfigureAwait(false);
            IsLoading = true;
            await ServerCommandWrapperService.ServerCommandWrapperParallel(async () =>
            {
                // Offset is reset inside the locked section because LoadMore reads and advances it
                // under the same semaphore.
                _currentOffset = 0;
                var result = await _doctorCacheService
                    .SearchDoctors(query, _currentLimit, _currentOffset, regionId, cityId, isActive);

                _currentOffset += _currentLimit;
                ItemsSource = new DoctorCollection(result, DoctorComparer.Instance);
                _canLoadMore = result.Count >= _currentLimit;
            });
            IsLoading = false;
            _blocker.Release();

            #endregion
        }

        private MvxAsyncCommand _addNewDoctorCommand;
        /// <summary>
        /// Opens DoctorViewModel in Create mode and passes the current search text as FilledData to
        /// prefill the new doctor.
        /// </summary>
        public IMvxAsyncCommand AddNewDoctorCommand =>
            _addNewDoctorCommand ?? (_addNewDoctorCommand = new MvxAsyncCommand(
                async () =>
                {
                    #region NavigateToCreateDoctor

                    await ServerCommandWrapperService.ServerCommandWrapperParallel(async () =>
                    {
                        await NavigationService.Navigate<DoctorViewModel, ViewModelParameter>(
                            new ViewModelParameter(new EditDoctorPatientOperationParameter
                            {
                                Operation = Operation.Create,
                                FilledData = SearchText
                            }));
                    });

                    #endregion
                }));

        private MvxAsyncCommand _searchCommand;
        /// <summary>
        /// Search returns void, so this command completes as soon as Search reaches its first
        /// await, not when results arrive.
        /// </summary>
        public IMvxAsyncCommand SearchCommand => _searchCommand ?? (_searchCommand = new MvxAsyncCommand(async () =>
                                                                     Search(SearchText, SelectedRegion?.Id, SelectedCity?.Id, SelectedIsActive)));

        private MvxAsyncCommand _clearSearchCommand;
        /// <summary>
        /// Clearing searches with an empty query but keeps the region, city and active filters.
        /// SearchText itself is emptied as well.
        /// </summary>
        public IMvxAsyncCommand ClearSearchCommand => _clearSearchCommand ?? (_clearSearchCommand = new MvxAsyncCommand(async () =>
        {
            SearchText = string.Empty;
            Search(string.Empty, SelectedRegion?.Id, SelectedCity?.Id, SelectedIsActive);
        }));

        private string _searchText;
        public string SearchText
        {
            get => _searchText;
            set => SetProperty(ref _searchText, value);
        }

        #region Initialization

        /// <summary>
        /// Can be called again. It reloads the regions and replaces ItemsSource with the first
        /// unfiltered page starting at offset 0.
        /// </summary>
        public async Task InitializeData()
        {
            await _blocker.WaitAsync().ConfigureAwait(false);
            IsLoading = true;
            await ServerCommandWrapperService.ServerCommandWrapperParallel(async () =>
            {
                #region GetRegions

                var regions = await _regionCacheService.GetRegions();
                // The third argument is passed as null.
                Regions = new RegionCollection(regions, RegionComparer.Instance, null);

                #endregion

                #region GetDoctors

                _currentOffset = 0;
                var result = await _doctorCacheService
                    .GetDoctors(_currentLimit, _currentOffset);

                _currentOffset += _currentLimit;
                ItemsSource = new DoctorCollection(result, DoctorComparer.Instance);
                // A full page of 60 enables LoadMore, and anything shorter marks the end.
                _canLoadMore = result.Count >= _currentLimit;

                #endregion
            });
            IsLoading = false;
            _blocker.Release();
        }

        private async Task InitCities()
        {
            #region Cities

            // With no region selected, the city list is cleared. Assigning through the
            // SelectedCity setter also starts another Search with the current filters.
            if (string.IsNullOrEmpty(SelectedRegion?.Id))
            {
                Cities = null;
                HasRegion = false;
                SelectedCity = null;
                return;
            }

            await ServerCommandWrapperService.ServerCommandWrapperParallel(async () =>
            {
                var cities = await _cityCacheService
                    .GetCitiesForRegion(SelectedRegion.Id);

                // HasRegion becomes true only after the cities have loaded.
                Cities = new CityCollection(cities, CityComparer.Instance);
                HasRegion = true;
            });

            #endregion
        }

        private bool _hasRegion;
        public bool HasRegion
        {
            get => _hasRegion;
            set => SetProperty(ref _hasRegion, value);
        }


        private RegionCollection _regions;
        public RegionCollection Regions
        {
            get => _regions;
            set => SetProperty(ref _regions, value);
        }

        private RegionPOCO _selectedRegion;
        public RegionPOCO SelectedRegion
        {
            get => _selectedRegion;
            set
            {
                // Changing the region clears the city, reruns the search with no city, and then
                // loads that region's cities. Neither call is awaited, so the setter returns
                // before either finishes.
                SetProperty(ref _selectedRegion, value);
                // Writes the backing field directly so the SelectedCity setter, which would start
                // a second Search, does not run. The nameof argument still raises the change
                // notification for the binding.
                SetProperty(ref _selectedCity, null, nameof(SelectedCity));
                Search(SearchText, value?.Id, null, SelectedIsActive);
                InitCities();
            }
        }

        private CityCollection _cities;
        public CityCollection Cities
        {
            get => _cities;
            set => SetProperty(ref _cities, value);
        }

        private CityPOCO _selectedCity;
        public CityPOCO SelectedCity
        {
            get => _selectedCity;
            set
            {
                SetProperty(ref _selectedCity, value);
                // The new city is combined with the current region, text and active filter, and
                // the list restarts from offset 0.
                Search(SearchText, SelectedRegion?.Id, value?.Id, SelectedIsActive);
            }
        }

        /// <summary>
        /// Starts at true, so searches and notification filtering begin restricted to active
        /// doctors.
        /// </summary>
        private bool? _selectedIsActive =true;
        public bool? SelectedIsActive
        {
            get => _selectedIsActive;
            set
            {
                SetProperty(ref _selectedIsActive, value);
                // The new value is passed explicitly along with the other current filters to
                // restart the list.
                Search(SearchText, SelectedRegion?.Id, SelectedCity?.Id, value);
            }
        }

        private YesNoCollection _isActiveStates = new YesNoCollection();
        public YesNoCollection IsActiveStates
        {
            get => _isActiveStates;
            set => SetProperty(ref _isActiveStates, value);
        }

        #endregion

        #endregion

        public override void OnDestroy()
        {
            base.OnDestroy();
            // Detaches the handler added in the constructor.
            _notificationHubService.OnDoctorsChanged -= DoctorsChanged;
        }
    }
}
