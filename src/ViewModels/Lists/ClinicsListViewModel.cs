/*
 * A view model for a paged, filterable clinic list. Initialize loads the regions and the first
 * clinic page on a background task. Changing the search text (through its commands), region, city
 * or active filter runs Search, which restarts paging at offset zero and replaces ItemsSource.
 * LoadMore appends further pages from the same offset and filter state. Clinic changes pushed by
 * the notification hub are merged into the shown list or removed from it by the current filters.
 * One semaphore ensures that only one of InitializeData, Search and LoadMore changes the offset
 * and list at a time.
 */
namespace welbeTra.Core.ViewModels.Lists
{
    using MvvmCross.Core.ViewModels;
    using System.Linq;
    using System.Threading.Tasks;
    using welbeTra.Core.Units.Clinics.Collections;
    using Abstract;
    using welbeTra.Core.Units.Clinics.Services.Abstractions;
    using Common.Collections;
    using System.Collections.Generic;
    using welbeTra.Core.Units.Clinics.Models;
    using welbeTra.Core.Units.Regions.Collections;
    using Common.Extensions;
    using welbeTra.Core.Units.Regions.Models;
    using Resources;
    using welbeTra.Core.Units.Regions.Services.Abstractions;
    using System.Threading;
    using Common.Abstractions;
    using Common.Models;
    using welbeTra.Core.Units.Cities.Services.Abstractions;
    using welbeTra.Core.Units.Cities.Models;
    using welbeTra.Core.Units.Cities.Collections;
    using welbeTra.Core.Units.Clinics.Comparers;
    using welbeTra.Core.Units.Cities.Comparers;
    using welbeTra.Core.Units.Regions.Comparers;
    using welbeTra.Core.Units.Cities.Entities;
    using welbeTra.Core.Units.Regions.Entities;
    using welbeTra.Core.Units.Clinics.DbView;
    using Common.Enums;
    using ViewModels.Units;

    public class ClinicsListViewModel : BaseViewModel
    {
        #region Constructors
        public ClinicsListViewModel(
            IClinicCacheService clinicCacheService,
            INotificationHubService notificationHubService,
            IRegionCacheService regionCacheService,
            ICityCacheService cityCacheService)
        {
            _clinicCacheService = clinicCacheService;
            _notificationHubService = notificationHubService;
            _regionCacheService = regionCacheService;
            _cityCacheService = cityCacheService;

            // The hub holds a reference to this handler, and through it to this view model, until
            // OnDestroy unsubscribes.
            _notificationHubService.OnClinicsChanged += ClinicsChanged;
        }
        #endregion

        #region Methods        
        protected override void RefreshLocale() 
        {
            Title = Translator.GetText("ClinicsTitle");

            base.RefreshLocale();
        }

        /// <summary>
        /// Handles changed clinics pushed by the hub, so the visible list follows server changes
        /// without reloading a page; null or empty pushes are ignored.
        /// </summary>
        private void ClinicsChanged(object sender, IEnumerable<ClinicView> clinics) 
        {
            if (clinics == null || !clinics.Any()) return;

            var searchParts = SearchText?.SearchWords();

            // A clinic is kept when it matches the active state, any search word in Name or Phone
            // (a null Phone counts as no match), and the selected region and city; a null filter
            // accepts every clinic.
            var toAdd = clinics.Where(x =>
                    x.IsActive == SelectedIsActive
                    && (searchParts == null
                        || searchParts.Any(s => x.Name.Contains(s))
                        || searchParts.Any(s => x.Phone?.Contains(s) ?? false))
                    && (SelectedRegion == null || (SelectedRegion.Id == x.RegionId))
                    && (SelectedCity == null || (SelectedCity.Id == x.CityId))
                ).ToList();
            // This condition is the exact negation of the one above, so each pushed clinic lands
            // in just one of the two lists; for example, with SelectedIsActive true an inactive
            // clinic's Id goes here.
            var toRemove = clinics.Where(x =>
                    x.IsActive != SelectedIsActive
                    || !(searchParts == null
                        || searchParts.Any(s => x.Name.Contains(s))
                        || searchParts.Any(s => x.Phone?.Contains(s) ?? false))
                    || (SelectedRegion != null && (SelectedRegion.Id != x.RegionId))
                    || (SelectedCity != null && (SelectedCity.Id != x.CityId))
                ).Select(x => x.Id).ToList();

            // The null checks skip merging while the first page has not yet created ItemsSource.
            ItemsSource?.Remove(toRemove);
            ItemsSource?.HandleRange(toAdd);
        }

        public override async Task Initialize()
        {
            // Runs the loading on the thread pool while Initialize still completes only when
            // InitializeData does.
            await Task.Run(async () =>
            {
                await InitializeData();
            });
        }        
        #endregion

        #region Commands
        public IMvxAsyncCommand<ClinicPOCO> SelectionChangedCommand =>
            _selectionChangedCommand ?? (_selectionChangedCommand = new MvxAsyncCommand<ClinicPOCO>(async item =>
            {
                // Opens the clinic screen in Update mode for the tapped item's Id.
                await NavigationService.Navigate<ClinicViewModel, ViewModelParameter>(new ViewModelParameter(new ViewModelOperationParameter
                {
                    Operation = Operation.Update,
                    Id = item.Id
                }));
            }));
        #endregion

        #region Fields
        private readonly INotificationHubService _notificationHubService;
        private readonly IClinicCacheService _clinicCacheService;
        private readonly IRegionCacheService _regionCacheService;
        private readonly ICityCacheService _cityCacheService;
        private int _currentOffset;
        /// <summary>
        /// Becomes true only after a load returns a full page, and LoadMore does nothing while it
        /// is false.
        /// </summary>
        private bool _canLoadMore;
        /// <summary>
        /// Page size and offset step: successive pages start at 0, 60, 120.
        /// </summary>
        private int _currentLimit = 60;
        /// <summary>
        /// A count of one lets only one load hold the offset and the list at a time.
        /// </summary>
        private readonly SemaphoreSlim _blocker = new SemaphoreSlim(1);
        private MvxAsyncCommand<ClinicPOCO> _selectionChangedCommand;
        private ClinicCollection _itemsSource;
        private bool _isLoading, _isMoreLoading;
        private YesNoCollection _isActiveStates = new YesNoCollection();
        private MvxCommand _loadMore;
        private MvxAsyncCommand _addNewClinicCommand, _searchCommand, _clearSearchCommand;
        private string _searchText;
        private bool _hasRegion, _isSearch = false;
        private RegionCollection _regions;
        private RegionPOCO _selectedRegion;
        private CityCollection _cities;
        private CityPOCO _selectedCity;
        /// <summary>
        /// The list starts filtered to active clinics.
        /// </summary>
        private bool? _selectedIsActive = true;
        #endregion

        #region Properties
        public ClinicCollection ItemsSource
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

        public YesNoCollection IsActiveStates
        {
            get => _isActiveStates;
            set => SetProperty(ref _isActiveStates, value);
        }

        /// <summary>
        /// The semaphore is released after the wrapper whether or not a page was fetched, so a
        /// LoadMore with nothing left still clears IsMoreLoading. In search mode the current text
        /// and filters are reused; otherwise GetClinics pages without filters.
        /// </summary>
        public MvxCommand LoadMore =>
            _loadMore ?? (_loadMore = new MvxCommand(async () =>
            {
                await _blocker.WaitAsync().ConfigureAwait(false);
                IsMoreLoading = true;

                await ServerCommandWrapperService.ServerCommandWrapperParallelWithoutNotify(async () 
                    => 
                {
                    if (!_canLoadMore)
                    {
                        return;
                    }                        

                    var clinics = _isSearch
                        ? await _clinicCacheService.SearchClinics(SearchText, _currentLimit, _currentOffset, SelectedRegion?.Id, SelectedCity?.Id, SelectedIsActive)
                        : await _clinicCacheService.GetClinics(_currentLimit, _currentOffset);

                    // Example: a first page of 60 moves the offset to 60; a second page returning
                    // 25 moves it to 120 and ends paging.
                    _currentOffset += _currentLimit;
                    ItemsSource.HandleRange(clinics);

                    // A short page marks the end; when the last page is exactly full, one more
                    // request is needed before paging stops.
                    _canLoadMore = clinics.Count >= _currentLimit;
                    });

                IsMoreLoading = false;
                _blocker.Release();
            }));
        #endregion

        #region Methods
        /// <summary>
        /// Being async void, callers cannot await it, and several calls queue on the semaphore in
        /// the order they acquire it. The flags are set before waiting, so a LoadMore that runs
        /// first already uses search mode.
        /// </summary>
        private async void Search(string query, string regionId = null, string cityId = null, bool? isActive = null)
        {
            // Nothing in this class resets this, so LoadMore keeps using SearchClinics after the
            // first search.
            _isSearch = true;
            _canLoadMore = true;

            await _blocker.WaitAsync().ConfigureAwait(false);
            IsLoading = true;

            await ServerCommandWrapperService.ServerCommandWrapperParallel(async () =>
            {
                _currentOffset = 0;
                var clinics = await _clinicCacheService.SearchClinics(query, _currentLimit, _currentOffset, regionId, cityId, isActive);
                _currentOffset += _currentLimit;
                // The new collection replaces the old one rather than merging into it, so earlier
                // pages are dropped.
                ItemsSource = new ClinicCollection(clinics, ClinicComparer.Instance);
                _canLoadMore = clinics.Count >= _currentLimit;
            });

            IsLoading = false;
            _blocker.Release();
        }
        #endregion

        #region Command
        public IMvxAsyncCommand AddNewClinicCommand =>
            _addNewClinicCommand ?? (_addNewClinicCommand = new MvxAsyncCommand(async () =>
            {
                await NavigationService.Navigate<ClinicViewModel, ViewModelParameter>(new ViewModelParameter(new ViewModelOperationParameter
                {
                    Operation = Operation.Create
                }));
            }));

        public IMvxAsyncCommand SearchCommand =>
            _searchCommand ?? (_searchCommand = new MvxAsyncCommand(async () =>
            {
                // Search is not awaited, so the command finishes before the results arrive.
                Search(SearchText, SelectedRegion?.Id, SelectedCity?.Id, SelectedIsActive);
            }));

        public IMvxAsyncCommand ClearSearchCommand =>
            _clearSearchCommand ?? (_clearSearchCommand = new MvxAsyncCommand(async () =>
            {
                // Only the text is cleared; region, city and active filters stay applied in the
                // new search.
                SearchText = string.Empty;
                Search(string.Empty, SelectedRegion?.Id, SelectedCity?.Id, SelectedIsActive);
            }));

        public string SearchText
        {
            get => _searchText;
            set => SetProperty(ref _searchText, value);
        }


        /// <summary>
        /// Loads the region list and the first clinic page, resetting the offset to zero and
        /// rebuilding ItemsSource; it shares the semaphore with Search and LoadMore.
        /// </summary>
        public async Task InitializeData() 
        {
            await _blocker.WaitAsync().ConfigureAwait(false);
            IsLoading = true;

            await ServerCommandWrapperService.ServerCommandWrapperParallel(async () =>
            {
                //Load regions
                var allRegions = await _regionCacheService.GetRegions();

                Regions = new RegionCollection(allRegions, RegionComparer.Instance);

                //Initialize offset
                _currentOffset = 0;

                //Load the first page
                var clinics = await _clinicCacheService.GetClinics(_currentLimit, _currentOffset);
                _currentOffset += _currentLimit;

                ItemsSource = new ClinicCollection(clinics, ClinicComparer.Instance);
                _canLoadMore = clinics.Count >= _currentLimit;
            });

            IsLoading = false;
            _blocker.Release();
        }

        /// <summary>
        /// Fills the city list for the selected region, or clears the cities, HasRegion and the
        /// city when no region with an Id is selected.
        /// </summary>
        private async Task InitCities() 
        {
            if (string.IsNullOrEmpty(SelectedRegion?.Id))
            {
                Cities = null;
                HasRegion = false;
                // This goes through the SelectedCity setter, which runs Search again.
                SelectedCity = null;

                return;
            }
            
            await ServerCommandWrapperService.ServerCommandWrapperParallel(async () =>
            {
                //Load cities
                var allCities = await _cityCacheService.GetCitiesForRegion(SelectedRegion.Id);
                Cities = new CityCollection(allCities, CityComparer.Instance);
                
                HasRegion = true;
            });
        }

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

        /// <summary>
        /// Choosing a region clears the city and restarts the search with only the region, then
        /// reloads that region's cities.
        /// </summary>
        public RegionPOCO SelectedRegion
        {
            get => _selectedRegion;
            set
            {
                SetProperty(ref _selectedRegion, value);
                // Writing the field directly clears the city and raises its change notice without
                // the SelectedCity setter's own Search.
                SetProperty(ref _selectedCity, null, nameof(SelectedCity));
                // The city argument is null because the city was just cleared.
                Search(SearchText, value?.Id, null, SelectedIsActive);

                // Not awaited, so the cities can arrive before or after the search results.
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
            set
            {
                SetProperty(ref _selectedCity, value);
                // Each city change reruns the search with the current region, text and active
                // state.
                Search(SearchText, SelectedRegion?.Id, value?.Id, SelectedIsActive);
            } 
        }

        public bool? SelectedIsActive
        {
            get => _selectedIsActive;
            set
            {
                SetProperty(ref _selectedIsActive, value);
                // Each change of the active filter reruns the search with the current text, region
                // and city.
                Search(SearchText, SelectedRegion?.Id, SelectedCity?.Id, value);
            }
        }
        #endregion

        #region Destructors
        public override void OnDestroy()
        {
            base.OnDestroy();

            // Removes the subscription made in the constructor so hub pushes no longer reach this
            // instance.
            _notificationHubService.OnClinicsChanged -= ClinicsChanged;
        }
        #endregion
    }
} 
