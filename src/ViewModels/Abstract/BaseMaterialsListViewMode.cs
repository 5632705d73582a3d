/*
 * Shows a paged, filterable list of materials. Initialize loads the categories and the first page,
 * Search replaces the list whenever the text, category or active filter changes, and LoadMore
 * appends the next page. All three take the shared semaphore _blocker, so only one load runs at a
 * time. They also share the paging state _currentOffset, _currentLimit and _canLoadMore. Once any
 * search has run, _isSearch makes LoadMore page through search results instead of the unfiltered
 * list.
 */
namespace welbeTra.Core.ViewModels.Abstract
{
    using welbeTra.Core.Common.Collections;
    using welbeTra.Core.Common.Enums;
    using welbeTra.Core.Common.Helpers;
    using welbeTra.Core.Common.Models;
    using welbeTra.Core.Units.Materials.Collections;
    using welbeTra.Core.Units.Materials.Comparers;
    using welbeTra.Core.Units.Materials.Entities;
    using welbeTra.Core.Units.Materials.Models;
    using welbeTra.Core.Units.Permissions.Abstractions;
    using welbeTra.Core.Units.Permissions.Enums;
    using welbeTra.Core.ViewModels.Abstract;
    using welbeTra.Core.ViewModels.Units;
    using welbeTra.Core.Units.Materials.Services.Abstractions;
    using MvvmCross.Core.ViewModels;
    using MvvmCross.Localization;
    using System;
    using System.Threading;
    using System.Threading.Tasks;

    public class BaseMaterialsListViewMode : BaseViewModel
    {
        private readonly IMaterialsCacheService _materialsCacheService;
        private readonly IMaterialCategoryCacheService _materialCategoryCacheService;
        private readonly IPermissionService _permissionService;

        /// <summary>
        /// Page size for every request. After the first page of 60, _currentOffset is 60, so the
        /// next page is requested from item 60.
        /// </summary>
        private int _currentLimit = 60;

        /// <summary>
        /// Offset of the next page to request. Initialize and Search reset it to 0, and every fetch
        /// advances it by _currentLimit.
        /// </summary>
        private int _currentOffset;

        /// <summary>
        /// True when the last fetch returned a full page. For example, 60 results gives true and 45
        /// gives false. LoadMore does nothing while it is false.
        /// </summary>
        private bool _canLoadMore;

        /// <summary>
        /// Set by Search and never cleared in this class, so every later LoadMore uses
        /// SearchMaterials with the current filters.
        /// </summary>
        private bool _isSearch;

        public BaseMaterialsListViewMode(IMaterialsCacheService materialsCacheService, IMaterialCategoryCacheService materialCategoryCacheService, IPermissionService permissionService)
        {
            _materialsCacheService = materialsCacheService;
            _materialCategoryCacheService = materialCategoryCacheService;
            _permissionService = permissionService;
        }

        private MvxObservableCollection<MaterialCategoryEntity> _materialCategories;
        public MvxObservableCollection<MaterialCategoryEntity> MaterialCategories
        {
            get { return _materialCategories; }
            set { SetProperty(ref _materialCategories, value); }
        }

        private MaterialCategoryEntity _selectedMaterialCategory;
        public MaterialCategoryEntity SelectedMaterialCategory
        {
            get { return _selectedMaterialCategory; }
            // Search runs on every assignment, even when the value is unchanged, because the
            // result of SetProperty is not checked. A null category passes a null id.
            set 
            {
                SetProperty(ref _selectedMaterialCategory, value);

                Search(_searchText, value?.Id, SelectedIsActive);                
            }
        }
        
        private MaterialCollection _itemsSource;
        public MaterialCollection ItemsSource
        {
            get { return _itemsSource; }
            set { SetProperty(ref _itemsSource, value); }
        }

        private bool _isLoading;
        public bool IsLoading
        {
            get { return _isLoading; }
            set { SetProperty(ref _isLoading, value); }
        }

        private bool _isMoreLoading;
        public bool IsMoreLoading
        {
            get { return _isMoreLoading; }
            set { SetProperty(ref _isMoreLoading, value); }
        }

        private string _searchText;
        public string SearchText
        {
            get { return _searchText; }
            set { SetProperty(ref _searchText, value); }
        }

        private MvxAsyncCommand _searchCommand;
        public IMvxAsyncCommand SearchCommand
        {
            get
            {
                if (_searchCommand == null)
                {
                    // Search is async void, so this command finishes before the search does.
                    _searchCommand = new MvxAsyncCommand(async () =>
                        {
                            Search(_searchText, SelectedMaterialCategory?.Id, SelectedIsActive);
                        });
                }

                return _searchCommand;
            }
        }

        private MvxAsyncCommand _clearSearchCommand;
        public IMvxAsyncCommand ClearSearchCommand
        {
            get
            {
                return _clearSearchCommand ?? (_clearSearchCommand = new MvxAsyncCommand(async () =>
                        {
                            // Clears SearchText and searches with empty text.
                            SearchText = string.Empty;
                            // Passes the empty string directly, so the search does not depend on
                            // the binding having updated SearchText.
                            Search(string.Empty, SelectedMaterialCategory?.Id, SelectedIsActive);
                        }));
            }
        }

        public override async Task Initialize()
        {
            // Runs on the thread pool and waits on _blocker, so the first load cannot overlap a
            // Search or LoadMore started by the view.
            await Task.Run(async () =>
                {
                    await _blocker.WaitAsync().ConfigureAwait(false);

                    IsLoading = true;

                    await ServerCommandWrapperService.ServerCommandWrapperParallel(async () =>
                    {
                        // The add option is shown only if the permission service allows editing
                        // material data.
                        CanAddItem = _permissionService.CanEditData(DataItem.Materials);

                        MaterialCategories = new MvxObservableCollection<MaterialCategoryEntity>(
                            await _materialCategoryCacheService.GetMaterialCategories());

                        _currentOffset = 0;

                        var materials = await _materialsCacheService.GetMaterials(_currentLimit, _currentOffset);

                        _currentOffset += _currentLimit;

                        ItemsSource = new MaterialCollection(materials, MaterialComparer.Instance);

                        // A full page means more items may exist, and a short page ends paging.
                        _canLoadMore = materials.Count >= _currentLimit;
                    });

                    IsLoading = false;

                    _blocker.Release();
                });
        }

        private bool _canAddItem;

        public bool CanAddItem
        {
            get { return _canAddItem; }
            set { SetProperty(ref _canAddItem, value); }
        }

        /// <summary>
        /// Callers fire and forget this method. The flags are set before waiting on _blocker, so a
        /// LoadMore queued behind this search sees _isSearch. A null isActive is treated as true.
        /// </summary>
        protected async void Search(string query, string materialCategoryId = null, bool? isActive = null)
        {
            _isSearch = true;

            _canLoadMore = true;

            await _blocker.WaitAsync().ConfigureAwait(false);

            IsLoading = true;

            await ServerCommandWrapperService.ServerCommandWrapperParallel(async () =>
            {
                _currentOffset = 0;

                // The search restarts at offset 0 and replaces the whole list, so earlier pages
                // are dropped.
                var result = await _materialsCacheService.SearchMaterials(query, _currentLimit, _currentOffset, materialCategoryId, isActive: isActive ?? true);

                _currentOffset += _currentLimit;

                ItemsSource = new MaterialCollection(result, MaterialComparer.Instance);

                _canLoadMore = result.Count >= _currentLimit;
            });

            IsLoading = false;

            _blocker.Release();
        }

        private MvxCommand _loadMore;
        public MvxCommand LoadMore
        {
            get
            {
                // The async lambda makes this command return at once. _blocker keeps loads in
                // sequence, so repeated scroll triggers wait for each other instead of requesting
                // the same offset twice.
                return _loadMore ?? (_loadMore = new MvxCommand(async () =>
                    {
                        await _blocker.WaitAsync().ConfigureAwait(false);

                        IsMoreLoading = true;

                        await ServerCommandWrapperService.ServerCommandWrapperParallelWithoutNotify(async () =>
                        {
                            // The flag is checked after the lock is taken, so it reflects the load
                            // that finished last. A search that returned 20 of 60 stops further
                            // requests here.
                            if (!_canLoadMore)
                                return;

                            // Reads SearchText and the selected filters at call time rather than
                            // the values used by the last Search.
                            var result = _isSearch ?
                                await _materialsCacheService.SearchMaterials(SearchText, _currentLimit, _currentOffset, SelectedMaterialCategory?.Id, isActive: SelectedIsActive ?? true) :
                                await _materialsCacheService.GetMaterials(_currentLimit, _currentOffset);

                            _currentOffset += _currentLimit;

                            // The page is added to the existing collection through HandleRange
                            // instead of replacing it, so items already loaded stay in place.
                            ItemsSource.HandleRange(result);

                            _canLoadMore = result.Count >= _currentLimit;
                        });

                        IsMoreLoading = false;

                        _blocker.Release();
                    }));
            }
        }

        private MvxAsyncCommand<MaterialPOCO> _selectionChangedCommand;
        public virtual IMvxAsyncCommand<MaterialPOCO> SelectionChangedCommand
        {
            get
            {
                return _selectionChangedCommand ?? (_selectionChangedCommand = new MvxAsyncCommand<MaterialPOCO>(async (item) =>
                {
                    // Opens the material screen in update mode for the tapped item's id.
                    await NavigationService.Navigate<MaterialViewModel, ViewModelParameter>(new ViewModelParameter(new ViewModelOperationParameter
                    {
                        Operation = Operation.Update,
                        Id = item.Id
                    }));
                }));
            }
        }

        /// <summary>
        /// An initial count of 1 lets only one of Initialize, Search and LoadMore hold it at a
        /// time.
        /// </summary>
        private readonly SemaphoreSlim _blocker = new SemaphoreSlim(1);

        /// <summary>
        /// Starts at true, so the list opens filtered to active materials.
        /// </summary>
        private bool? _selectedIsActive = true;
        public bool? SelectedIsActive
        {
            get { return _selectedIsActive; }
            set 
            {
                SetProperty(ref _selectedIsActive, value);

                // Like the category setter, this re-runs the search on every assignment with the
                // current text and category.
                Search(SearchText, SelectedMaterialCategory?.Id, SelectedIsActive);
            }
        }

        /// <summary>
        /// Created when the object is constructed, so the collection exists before any binding
        /// reads it.
        /// </summary>
        private YesNoCollection _isActiveStates = new YesNoCollection();

        public YesNoCollection IsActiveStates
        {
            get { return _isActiveStates; }
            set { SetProperty(ref _isActiveStates, value); }
        }
    }
}
