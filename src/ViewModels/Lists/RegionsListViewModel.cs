/*
 * Shows a paged list of regions, each with its cities, filtered by an active flag and an optional
 * search text. Initialize, Search and LoadMore each fetch up to 60 regions from the region cache
 * at the current offset. They then fetch the cities of those regions and either replace
 * ItemsSource or append to it. All three share _currentOffset, _canLoadMore and _isSearch, and
 * take turns through one semaphore. Notification hub events patch the loaded list in place; the
 * handlers are attached in the constructor and detached in OnDestroy.
 */
using MvvmCross.Core.ViewModels;
using welbeTra.Core.Common.Abstractions;
using welbeTra.Core.Common.Collections;
using welbeTra.Core.Common.Enums;
using welbeTra.Core.Common.Extensions;
using welbeTra.Core.Common.Models;
using welbeTra.Core.Common.Models.ViewModelParameters;
using welbeTra.Core.Resources;
using welbeTra.Core.Units.Cities.Collections;
using welbeTra.Core.Units.Cities.Comparers;
using welbeTra.Core.Units.Cities.Entities;
using welbeTra.Core.Units.Cities.Models;
using welbeTra.Core.Units.Cities.Services.Abstractions;
using welbeTra.Core.Units.Regions.Collections;
using welbeTra.Core.Units.Regions.Comparers;
using welbeTra.Core.Units.Regions.Entities;
using welbeTra.Core.Units.Regions.Models;
using welbeTra.Core.Units.Regions.Services.Abstractions;
using welbeTra.Core.ViewModels.Abstract;
using welbeTra.Core.ViewModels.Units;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace welbeTra.Core.ViewModels.Lists
{
    public class RegionsListViewModel : BaseViewModel
    {
        #region Constructor

        private readonly INotificationHubService _notificationHubService;
        private readonly IRegionCacheService _regionCacheService;
        private readonly ICityCacheService _cityCacheService;

        /// <summary>
        /// Offset of the next page to request. Initialize and Search reset it to 0, and every fetch
        /// advances it by _currentLimit, giving 0, 60, 120 and so on.
        /// </summary>
        private int _currentOffset;
        private readonly int _currentLimit = 60;
        /// <summary>
        /// Single-slot semaphore, so only one of Initialize, Search or LoadMore fetches at a time
        /// and offsets and ItemsSource are never updated concurrently. Each of them releases it
        /// after its wrapper call returns.
        /// </summary>
        private readonly SemaphoreSlim _blocker = new SemaphoreSlim(1);

        /// <summary>
        /// Derived from the size of the last page. A page shorter than _currentLimit means the end
        /// was reached, and LoadMore then does nothing.
        /// </summary>
        private bool _canLoadMore;
        /// <summary>
        /// Set by Search. While it is true, LoadMore pages through SearchRegions instead of
        /// GetRegionsWithActive.
        /// </summary>
        private bool _isSearch;

        public RegionsListViewModel(
            IRegionCacheService regionCacheService,
            INotificationHubService notificationHubService,
            ICityCacheService cityCacheService
        )
        {
            _regionCacheService = regionCacheService;
            _notificationHubService = notificationHubService;
            _cityCacheService = cityCacheService;

            // The matching unsubscriptions are in OnDestroy. Without them the hub would keep
            // referencing this view model.
            _notificationHubService.OnRegionsChanged += RegionsChanged;
            _notificationHubService.OnCitiesChanged += CitiesChanged;
        }

        #endregion

        #region LifeCycle

        protected override void RefreshLocale()
        {
            Title = Translator.GetText("RegionsTitle");

            base.RefreshLocale();
        }

        private void CitiesChanged(object sender, IEnumerable<CityEntity> cities)
        {
            // The batch is treated as belonging to a single region: the region is picked by the
            // first city's RegionId and the whole batch is merged into its Cities. If no loaded
            // region matches, nothing happens.
            if (cities == null || !cities.Any()) return;

            var region = ItemsSource?.FirstOrDefault(x => cities.FirstOrDefault().RegionId == x.Id);
            region?.Cities.HandleRange(cities);
        }

        private void RegionsChanged(object sender, IEnumerable<RegionEntity> regions)
        {
            if (regions == null || !regions.Any()) return;

            // Null when there is no search text, which lets every region pass the name test below.
            var searchParts = SearchText?.SearchWords();

            // A region is merged if it matches the active filter and its NameUa contains at least
            // one search word; every other region in the batch is removed by id. Example: with
            // SelectedIsActive true and one search word, an inactive region is deleted, and so is
            // an active region whose NameUa lacks the word.
            var updates = regions.Where(x =>
                    x.IsActive == SelectedIsActive &&
                    (searchParts == null || searchParts.Any(s => x.NameUa.Contains(s))))
                ;

            var deletes = regions
                .Where(x =>
                    x.IsActive != SelectedIsActive ||
                    (searchParts != null && !searchParts.Any(s => x.NameUa.Contains(s)))
                )
                .Select(x => x.Id)
                ;

            // Both sequences are lazy and are evaluated here, deletes before updates.
            ItemsSource?.Remove(deletes);
            ItemsSource?.HandleRange(updates);
        }

        public override async Task Initialize()
        {
            // The semaphore wait inside this task orders the first load against any Search or
            // LoadMore.
            await Task.Run(async () =>
            {
                await _blocker.WaitAsync().ConfigureAwait(false);

                IsLoading = true;

                await ServerCommandWrapperService.ServerCommandWrapperParallel(async () =>
                {
                    // The first page starts at offset 0 and leaves it at 60 afterwards, so a
                    // following LoadMore asks for regions 60 to 119.
                    _currentOffset = 0;

                    // A null SelectedIsActive is sent to the cache as false.
                    var regions =
                        await _regionCacheService.GetRegionsWithActive(_selectedIsActive ?? false, _currentLimit,
                            _currentOffset);
                    _currentOffset += _currentLimit;
                    var cities = await InitCities(regions);

                    var cityItemsSource = new CityCollection(cities, CityComparer.Instance);
                    // A fresh collection replaces ItemsSource, dropping any pages loaded earlier.
                    ItemsSource = new RegionCollection(regions, RegionComparer.Instance, cityItemsSource);

                    // Example: 60 regions returned means more may exist; 45 means this was the
                    // last page.
                    _canLoadMore = regions.Count >= _currentLimit;
                });

                // Releasing here lets a waiting Search or LoadMore proceed.
                IsLoading = false;
                _blocker.Release();
            });
        }

        /// <summary>
        /// Fetches the cities of all given regions in one cache call, keyed by their ids.
        /// </summary>
        private async Task<List<CityEntity>> InitCities(IEnumerable<RegionEntity> regions)
        {
            var regionIds = regions.Select(x => x.Id);
            var cities = await _cityCacheService.GetCitiesForRegions(regionIds);

            return cities;
        }

        #endregion

        #region Commands

        /// <summary>
        /// Opens RegionViewModel in update mode for the tapped region's id. The command is created
        /// on first access and then reused.
        /// </summary>
        public IMvxAsyncCommand<RegionPOCO> SelectionChangedCommand =>
            _selectionChangedCommand ?? (_selectionChangedCommand = new MvxAsyncCommand<RegionPOCO>(async item =>
            {
                await this.NavigationService.Navigate<RegionViewModel, ViewModelParameter>(
                    new ViewModelParameter(new ViewModelOperationParameter()
                    {
                        Operation = Operation.Update,
                        Id = item.Id
                    }));
            }));

        /// <summary>
        /// Opens CityViewModel for editing, passing both the city id and the id of its region.
        /// </summary>
        public IMvxAsyncCommand<CityPOCO> EditCityCommand =>
            _editCityCommand ?? (_editCityCommand = new MvxAsyncCommand<CityPOCO>(async item =>
            {
                await this.NavigationService.Navigate<CityViewModel, ViewModelParameter>(
                    new ViewModelParameter(new CityViewModelParameter()
                    {
                        Id = item.Id,
                        RegionId = item.RegionId,
                        Operation = Operation.Update
                    }));
            }));

        public RegionCollection ItemsSource
        {
            get => _itemsSource;
            set => SetProperty(ref _itemsSource, value);
        }

        public bool IsLoading
        {
            get { return _isLoading; }
            set { SetProperty(ref _isLoading, value); }
        }

        public bool IsMoreLoading
        {
            get { return _isMoreLoading; }
            set { SetProperty(ref _isMoreLoading, value); }
        }

        public YesNoCollection IsActiveStates
        {
            get => _isActiveStates;
            set => SetProperty(ref _isActiveStates, value);
        }

        public bool? SelectedIsActive
        {
            get => _selectedIsActive;
            set
            {
                // Changing the filter reruns Search with the current text, which reloads from the
                // first page.
                SetProperty(ref _selectedIsActive, value);
                this.Search(this.SearchText);
            }
        }

        public MvxCommand LoadMore
        {
            get
            {
                // The async lambda is wrapped in a plain MvxCommand, so Execute returns before the
                // page is loaded.
                return _loadMore ?? (_loadMore = new MvxCommand(async () =>
                {
                    await _blocker.WaitAsync().ConfigureAwait(false);

                    IsMoreLoading = true;

                    await ServerCommandWrapperService.ServerCommandWrapperParallelWithoutNotify(async () =>
                    {
                        // The flag is read only after the semaphore is taken, so it reflects the
                        // page loaded by the previous holder.
                        if (!_canLoadMore)
                        {
                            return;
                        }

                        IEnumerable<RegionEntity> regions;

                        if (_isSearch)
                            regions = await _regionCacheService.SearchRegions(SearchText, _selectedIsActive ?? false, _currentLimit,
                                _currentOffset);
                        else
                            regions =
                                await _regionCacheService.GetRegionsWithActive(_selectedIsActive ?? false, _currentLimit,
                                    _currentOffset);
                        _currentOffset += _currentLimit;
                        var cities = await InitCities(regions);

                        var cityItemsSource = new CityCollection(cities, CityComparer.Instance);
                        // Unlike Initialize and Search, this merges the new page and its cities
                        // into the existing collection.
                        ItemsSource.HandleRange(regions, cityItemsSource);

                        // Uses the page just fetched: a full page of 60 keeps paging open.
                        _canLoadMore = regions.Count() >= _currentLimit;
                    });

                    IsMoreLoading = false;
                    _blocker.Release();
                }));
            }
        }

        public IMvxAsyncCommand SearchCommand =>
            _searchCommand ?? (_searchCommand = new MvxAsyncCommand(async () =>
            {
                // Search is async void, so this command finishes before the search does.
                Search(_searchText);
            }));

        public IMvxAsyncCommand ClearSearchCommand =>
            _clearSearchCommand ?? (_clearSearchCommand = new MvxAsyncCommand(async () =>
            {
                // Clearing empties the text and reruns Search with an empty query; _isSearch stays
                // set.
                SearchText = string.Empty;
                Search(string.Empty);
            }));

        public string SearchText
        {
            get => _searchText;
            set => SetProperty(ref _searchText, value);
        }

        /// <summary>
        /// async void, so callers cannot await it. Both flags are set before the semaphore wait,
        /// and the query argument, not SearchText, is what goes to the cache.
        /// </summary>
        public async void Search(string query)
        {
            this._isSearch = true;
            _canLoadMore = true;

            await _blocker.WaitAsync().ConfigureAwait(false);

            IsLoading = true;

            await ServerCommandWrapperService.ServerCommandWrapperParallel(async () =>
            {
                // A search always restarts paging from the first page of results.
                _currentOffset = 0;

                var regions = await _regionCacheService.SearchRegions(query, _selectedIsActive ?? false, _currentLimit, _currentOffset);
                _currentOffset += _currentLimit;
                var cities = await InitCities(regions);

                var cityItemsSource = new CityCollection(cities, CityComparer.Instance);
                 // Replaces ItemsSource like Initialize does, so earlier pages are discarded.
                 this.ItemsSource = new RegionCollection(regions, RegionComparer.Instance, cityItemsSource);
                 this._canLoadMore = regions.Count() >= _currentLimit;
            });

            IsLoading = false;
            _blocker.Release();
        }

        /// <summary>
        /// Opens RegionViewModel in create mode, with no id.
        /// </summary>
        public IMvxAsyncCommand AddNewRegionCommand =>
            _addNewRegionCommand ?? (_addNewRegionCommand = new MvxAsyncCommand(async () =>
            {
                await this.NavigationService.Navigate<RegionViewModel, ViewModelParameter>(
                    new ViewModelParameter(new ViewModelOperationParameter()
                    {
                        Operation = Operation.Create,
                    }));
            }));

        #endregion

        #region Destroy

        public override void OnDestroy()
        {
            base.OnDestroy();

            // Detaches the handlers attached in the constructor, so hub events no longer reach
            // this instance.
            _notificationHubService.OnRegionsChanged -= RegionsChanged;
            _notificationHubService.OnCitiesChanged -= CitiesChanged;
        }

        #endregion

        #region Fields

        private MvxAsyncCommand<RegionPOCO> _selectionChangedCommand;

        private MvxAsyncCommand<CityPOCO> _editCityCommand;

        private RegionCollection _itemsSource;
        private bool _isLoading;
        private bool _isMoreLoading;
        private YesNoCollection _isActiveStates = new YesNoCollection();
        /// <summary>
        /// Defaults to true, so the first load asks for active regions.
        /// </summary>
        private bool? _selectedIsActive = true;

        private MvxCommand _loadMore;
        private MvxAsyncCommand _searchCommand;
        private MvxAsyncCommand _clearSearchCommand;
        private string _searchText;
        private MvxAsyncCommand _addNewRegionCommand;

        #endregion
    }
}
