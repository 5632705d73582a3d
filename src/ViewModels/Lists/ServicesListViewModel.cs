/*
 * Shows a paged, filterable list of services, fetching pages of CurrentLimit (60) items from the
 * service cache into a ServiceCollection bound to ItemsSource. Initialize loads permissions,
 * categories and departments, then starts either a filtered search with the first department
 * preselected (nurse cabinet) or plain paging (all other cabinets). Changing category, department
 * or active state reruns Search from the first page, and LoadMore appends later pages. One
 * SemaphoreSlim slot makes first-page loads and LoadMore run one at a time, so the offset and
 * ItemsSource change in order. Service changes pushed by the notification hub are checked against
 * the current filters and then merged into or removed from ItemsSource.
 */
namespace welbeTra.Core.ViewModels.Lists
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    
    using welbeTra.Core.ViewModels.Abstract;
    using welbeTra.Core.Common.Abstractions;
    using welbeTra.Core.Common.Collections;
    using welbeTra.Core.Common.Enums;
    using welbeTra.Core.Common.Models;
    using welbeTra.Core.Units.Services.Entities;
    using MvvmCross.Core.ViewModels;
    using welbeTra.Core.Units.Departments.Entities;
    using welbeTra.Core.Units.Departments.Services.Abstractions;
    using welbeTra.Core.Units.Services.DbViews;
    using welbeTra.Core.Resources;
    using welbeTra.Core.Units.Services.Comparers;
    using welbeTra.Core.Units.Services.Models;
    using welbeTra.Core.Units.Services.Services.Abstractions;
    using welbeTra.Core.Units.Permissions.Abstractions;
    using welbeTra.Core.Units.Permissions.Enums;
    using welbeTra.Core.Units.Services.Collections;
    using welbeTra.Core.ViewModels.Units;
    using welbeTra.Core.Common.Extensions;

    public class ServicesListViewModel : BaseViewModel
    {       
        private readonly INotificationHubService _notificationHubService;
        private readonly IServiceCategoryCacheService _serviceCategoryCacheService;
        private readonly IDepartmentCacheService _departmentCacheService;
        private readonly IServiceCacheService _serviceCacheService;
        private readonly IPermissionService _permissionService;

        /// <summary>
        /// Splits each pushed batch into services that match the current active state, search words
        /// and category, which are kept, and services that do not, which are removed by id. A
        /// changed service that no longer fits the filters therefore leaves the visible list.
        /// </summary>
        private async void ServicesChanged(object sender, IEnumerable<ServiceView> services) =>
            await ServerCommandWrapperService.ServerCommandWrapperParallel(async () =>
            {
                // A null or empty batch leaves ItemsSource as it is.
                if (services?.Any() == true)
                {
                    // With no search text, searchParts is null and the name test passes for every
                    // service. Otherwise the name must contain at least one word, using
                    // string.Contains, which is case-sensitive.
                    var searchParts = SearchText?.SearchWords();
                    var filterList = services
                        .Where(x => x.IsActive == SelectedIsActive
                            && (searchParts == null || searchParts.Any(s => x.Name.Contains(s)))
                            && (SelectedCategory == null || SelectedCategory.Id == x.CategoryId))
                        .ToList();
                    // This condition is the exact negation of the one above, so each service in
                    // the batch goes into exactly one of the two lists.
                    var removeList = services
                        .Where(x => x.IsActive != SelectedIsActive
                            || !(searchParts == null || searchParts.Any(s => x.Name.Contains(s)))
                            || (SelectedCategory != null && SelectedCategory.Id != x.CategoryId))
                        .Select(x => x.Id)
                        .ToList();

                    // Department membership is not on ServiceView, so the cache is asked only
                    // about the kept ids. Example: kept ids {1,2,3} and the cache returns pairs
                    // for 1 and 3, so 2 moves to the remove list and 1 and 3 are handled.
                    if (SelectedDepartment != null && filterList.Any())
                    {
                        var serviceIdsDepartmentIds = await _serviceCacheService
                            .GetServiceDepartmentIds(filterList.Select(x => x.Id).ToList(), SelectedDepartment.Id);
                        var servicesForSelectedDepartment = serviceIdsDepartmentIds
                            .Select(x => x.ServiceId);

                        removeList.AddRange(filterList.Where(x => !servicesForSelectedDepartment.Contains(x.Id))
                            .Select(x => x.Id)
                            .ToList());

                        filterList = filterList.Where(x => servicesForSelectedDepartment.Contains(x.Id)).ToList();
                    }

                    // Removal runs before HandleRange. The null-conditional covers pushes that
                    // arrive before the first load has created ItemsSource.
                    ItemsSource?.Remove(removeList);
                    ItemsSource?.HandleRange(filterList);
                }
            });

        public override async Task Initialize() =>
            await ServerCommandWrapperService.ServerCommandWrapperParallel(async () =>
            {
                CanAddItem = _permissionService.CanEditData(DataItem.Services);
                Categories = await _serviceCategoryCacheService.GetServiceCategories();
                var departments = await _departmentCacheService.GetDepartments();
                Departments = new MvxObservableCollection<DepartmentEntity>(departments);
                                
                // Writing the backing field skips the SelectedDepartment setter, so no second
                // search starts. The search and ShowPrice are therefore issued here directly. With
                // no departments, the search runs with a null department.
                if (_permissionService.Cabinet == Cabinet.Nurse)
                {
                    _selectedDepartment = Departments.FirstOrDefault();
                    Search(SearchText, departmentId: SelectedDepartment?.Id, isActive: _selectedIsActive);
                    ShowPrice = true;
                    DepartmentHint = string.Empty;
                }
                else
                {
                    // Other cabinets start with no department selected, the hint text for all
                    // departments, and unfiltered paging.
                    DepartmentHint = Translator.GetText("AllString");
                    InitServices();
                }
            });

        /// <summary>
        /// Runs on the thread pool and waits on _blocker so it cannot overlap Search or LoadMore.
        /// The offset is reset to 0 and then advanced by one page, so LoadMore continues at 60.
        /// _isSearch is not touched, so LoadMore keeps using GetServices until a search runs.
        /// </summary>
        private async void InitServices() =>
            await Task.Run(async () =>
            {
                await _blocker.WaitAsync().ConfigureAwait(false);
                IsLoading = true;

                await ServerCommandWrapperService.ServerCommandWrapperParallel(async () =>
                {
                    _currentOffset = 0;
                    var list = await _serviceCacheService.GetServices(CurrentLimit, _currentOffset);
                    _currentOffset += CurrentLimit;
                    ItemsSource = new ServiceCollection(list, ServiceComparer.Instance);
                    // A full page (60 or more) means more may exist. A shorter page ends paging.
                    _canLoadMore = list.Count >= CurrentLimit;
                });

                IsLoading = false;
                _blocker.Release();
            });

        /// <summary>
        /// Offset of the next page to fetch, advanced by CurrentLimit after every fetch.
        /// </summary>
        private int _currentOffset;
        /// <summary>
        /// Gates LoadMore, and is recomputed from each page's size.
        /// </summary>
        private bool _canLoadMore;
        private readonly int CurrentLimit = 60;
        /// <summary>
        /// Chooses which cache query LoadMore uses. Only Search sets it, to true, and nothing in
        /// this class resets it.
        /// </summary>
        private bool _isSearch;

        /// <summary>
        /// True while a department is selected, and set directly for the nurse cabinet.
        /// </summary>
        public bool ShowPrice
        {
            get => _showPrice;
            set => SetProperty(ref _showPrice, value);
        }

        private bool _showPrice;

        public string DepartmentHint
        {
            get => _departmentHint;
            set => SetProperty(ref _departmentHint, value);
        }

        private string _departmentHint;

        public bool CanAddItem
        {
            get => _canAddItem;
            set => SetProperty(ref _canAddItem, value);
        }

        private bool _canAddItem;

        public ServiceCollection ItemsSource
        {
            get => _itemsSource;
            set => SetProperty(ref _itemsSource, value);
        }

        private ServiceCollection _itemsSource;

        public bool IsLoading
        {
            get => _isLoading;
            set => SetProperty(ref _isLoading, value);
        }

        private bool _isLoading;

        public bool IsMoreLoading
        {
            get => _isMoreLoading;
            set => SetProperty(ref _isMoreLoading, value);
        }

        private bool _isMoreLoading;

        public List<ServiceCategoryEntity> Categories
        {
            get => _categories;
            set => SetProperty(ref _categories, value);
        }

        private List<ServiceCategoryEntity> _categories;

        /// <summary>
        /// Each filter setter stores the value and reruns Search with the other current filters,
        /// replacing the list from offset 0.
        /// </summary>
        public ServiceCategoryEntity SelectedCategory
        {
            get => _selectedCategory;
            set
            {
                SetProperty(ref _selectedCategory, value);
                Search(_searchText, categoryId: value?.Id, departmentId: SelectedDepartment?.Id,
                    isActive: _selectedIsActive);
            }
        }

        private ServiceCategoryEntity _selectedCategory;

        public MvxObservableCollection<DepartmentEntity> Departments
        {
            get => _departments;
            set => SetProperty(ref _departments, value);
        }

        private MvxObservableCollection<DepartmentEntity> _departments;

        public DepartmentEntity SelectedDepartment
        {
            get => _selectedDepartment;
            set
            {
                SetProperty(ref _selectedDepartment, value);
                // Prices are shown only while a department is selected.
                ShowPrice = value != null;
                Search(_searchText, categoryId: SelectedCategory?.Id, departmentId: value?.Id, isActive: _selectedIsActive);
            }
        }

        private DepartmentEntity _selectedDepartment;

        /// <summary>
        /// Null is passed through to the search as the isActive filter.
        /// </summary>
        public bool? SelectedIsActive
        {
            get => _selectedIsActive;
            set
            {
                SetProperty(ref _selectedIsActive, value);
                Search(_searchText, categoryId: _selectedCategory?.Id, departmentId: _selectedDepartment?.Id,
                    isActive: _selectedIsActive);
            }
        }

        /// <summary>
        /// Starts filtered to active services.
        /// </summary>
        private bool? _selectedIsActive = true;
        public YesNoCollection IsActiveStates
        {
            get => _isActiveStates;
            set => SetProperty(ref _isActiveStates, value);
        }

        private YesNoCollection _isActiveStates = new YesNoCollection();

        /// <summary>
        /// Setting the text does not search. It takes effect through SearchCommand, or when another
        /// filter changes, since those setters pass _searchText.
        /// </summary>
        public string SearchText
        {
            get => _searchText; 
            set => SetProperty(ref _searchText, value);
        }

        private string _searchText;

        private readonly SemaphoreSlim _blocker = new SemaphoreSlim(1);

        /// <summary>
        /// Sets _isSearch before waiting so that later LoadMore calls follow the search query. The
        /// first page is fetched with all filters and ItemsSource is replaced with a new
        /// collection. Example: 45 results leave the offset at 60 and _canLoadMore false.
        /// </summary>
        protected async void Search(string query = null, string categoryId = null, string departmentId = null, bool? isActive = null)
        {
            _isSearch = true;
            _canLoadMore = true;
            await _blocker.WaitAsync().ConfigureAwait(false);
            IsLoading = true;

            await ServerCommandWrapperService.ServerCommandWrapperParallel(async () =>
            {
                _currentOffset = 0;
                var list = await _serviceCacheService.SearchServices(query, CurrentLimit, _currentOffset, categoryId, departmentId, isActive);
                _currentOffset += CurrentLimit;
                ItemsSource = new ServiceCollection(list, ServiceComparer.Instance);
                _canLoadMore = list.Count >= CurrentLimit;            
            });          

            IsLoading = false;
            _blocker.Release();
        }

        /// <summary>
        /// Reruns the search with the current text and every current selection.
        /// </summary>
        public IMvxAsyncCommand SearchCommand => _searchCommand ?? (_searchCommand = new MvxAsyncCommand(async () =>
        {
            Search(SearchText, SelectedCategory?.Id, SelectedDepartment?.Id, _selectedIsActive);
        }));

        public IMvxAsyncCommand ClearSearchCommand => _clearSearchCommand ?? (_clearSearchCommand = new MvxAsyncCommand(async () =>
        {
            // Empties SearchText and searches with an empty query.
            SearchText = string.Empty;
            Search(string.Empty, SelectedCategory?.Id, SelectedDepartment?.Id, _selectedIsActive);
        }));

        /// <summary>
        /// Opens ServiceViewModel in update mode for the tapped item's id.
        /// </summary>
        public IMvxAsyncCommand<ServicePOCO> SelectionChangedCommand => _selectionChangedCommand ??
            (_selectionChangedCommand = new MvxAsyncCommand<ServicePOCO>(async item =>
            {
                await NavigationService.Navigate<ServiceViewModel, ViewModelParameter>(new ViewModelParameter(new ViewModelOperationParameter
                {
                    Operation = Operation.Update,
                    Id = item.Id
                }));
            }));

        /// <summary>
        /// Waits for the blocker, then returns without fetching if the last page was short.
        /// Otherwise it fetches at _currentOffset using the search query or plain paging, depending
        /// on _isSearch. Example: after the first page the offset is 60, so rows 60–119 are
        /// requested and the offset becomes 120. The search branch uses the current SearchText and
        /// selections.
        /// </summary>
        public MvxCommand LoadMore => _loadMore ?? (_loadMore = new MvxCommand(async () =>
        {
            await _blocker.WaitAsync().ConfigureAwait(false);
            IsMoreLoading = true;
            await ServerCommandWrapperService.ServerCommandWrapperParallelWithoutNotify(async () =>
            {
                if (!_canLoadMore)
                    return;

                List<ServiceView> result;

                if (_isSearch)
                {
                    result = await _serviceCacheService.SearchServices(SearchText, CurrentLimit, _currentOffset,
                        SelectedCategory?.Id, SelectedDepartment?.Id, _selectedIsActive);
                }
                else
                {
                    result = await _serviceCacheService.GetServices(CurrentLimit, _currentOffset);
                }
                _currentOffset += CurrentLimit;
                // Appends the new page to the existing collection rather than replacing it.
                ItemsSource.HandleRange(result);
                _canLoadMore = result.Count >= CurrentLimit;
            });
            // Cleared and released after the wrapper returns, including when the early return
            // skipped the fetch.
            IsMoreLoading = false;
            _blocker.Release();
        }));

        private MvxCommand _loadMore;

        private MvxAsyncCommand _searchCommand;
        private MvxAsyncCommand _clearSearchCommand;
        private MvxAsyncCommand<ServicePOCO> _selectionChangedCommand;

        /// <summary>
        /// Opens ServiceViewModel in create mode with no id.
        /// </summary>
        public IMvxAsyncCommand AddNewServiceCommand => _addNewServiceCommand ?? (_addNewServiceCommand = new MvxAsyncCommand(async () =>
        {
            await NavigationService.Navigate<ServiceViewModel, ViewModelParameter>(new ViewModelParameter(new ViewModelOperationParameter
            {
                Operation = Operation.Create
            }));
        }));

        private MvxAsyncCommand _addNewServiceCommand;

        protected override void RefreshLocale()
        {
            // The title is set before the base refresh runs.
            Title = GetText("ServicesTitle");
            base.RefreshLocale();
        }

        public ServicesListViewModel(INotificationHubService notificationHubService,
            IServiceCategoryCacheService serviceCategoryCacheService,
            IDepartmentCacheService departmentCacheService,
            IServiceCacheService serviceCacheService,
            IPermissionService permissionService)
        {
            _notificationHubService = notificationHubService;
            _serviceCategoryCacheService = serviceCategoryCacheService;
            _departmentCacheService = departmentCacheService;
            _serviceCacheService = serviceCacheService;
            _permissionService = permissionService;

            // Subscribes here, so pushed changes can arrive before Initialize has created
            // ItemsSource.
            _notificationHubService.OnServicesChanged +=
                ServicesChanged;
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            // Removes the handler so the hub's event no longer holds a delegate to this instance
            // or calls into it after it is destroyed.
            _notificationHubService.OnServicesChanged -=
                ServicesChanged;
        }
    }
}
