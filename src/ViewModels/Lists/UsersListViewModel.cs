/*
 * Shows a paged, filterable list of users built from the user and department cache services.
 * Initialize loads the departments, the roles and the first page. Changing the role, department or
 * active filter, or running the search command, reruns a search from offset zero that replaces the
 * collection. LoadMore appends the next page, using either plain paging or the current search
 * depending on _isSearch. User changes pushed by the notification hub are checked against the
 * current filters, then merged into or removed from the shown collection, and a single-slot
 * semaphore makes these paging and collection updates take turns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Core.ViewModels;
using welbeTra.Core.Common.Abstractions;
using welbeTra.Core.Common.Collections;
using welbeTra.Core.Common.Enums;
using welbeTra.Core.Common.Models;
using welbeTra.Core.Units.Departments.Entities;
using welbeTra.Core.Units.Departments.Models;
using welbeTra.Core.Units.Departments.Services.Abstractions;
using welbeTra.Core.Units.Permissions.Abstractions;
using welbeTra.Core.Units.Users.Collections;
using welbeTra.Core.Units.Users.Comparers;
using welbeTra.Core.Units.Users.DbViews;
using welbeTra.Core.Units.Users.Enums;
using welbeTra.Core.Units.Users.Models;
using welbeTra.Core.Units.Users.Services.Abstractions;
using welbeTra.Core.ViewModels.Abstract;
using welbeTra.Core.ViewModels.Units;
using welbeTra.Core.Common.Extensions;

namespace welbeTra.Core.ViewModels.Lists
{
    public class UsersListViewModel : Abstract.BaseViewModel
    {
        private readonly INotificationHubService _notificationHubService;
        private readonly IDepartmentCacheService _departmentCacheService;
        private readonly IUserCacheService _userCacheService;
        private readonly IPermissionService _permissionService;

        /// <summary>
        /// Offset of the next page to fetch. Initialize and Search reset it to 0, and it grows by
        /// _currentLimit after each fetch: the first page leaves it at 60, and the next LoadMore
        /// reads from 60 and moves it to 120.
        /// </summary>
        private int _currentOffset;

        /// <summary>
        /// Page size. A page returned with fewer items than this is taken to be the last one.
        /// </summary>
        private int _currentLimit = 60;
        /// <summary>
        /// Set after each fetch from whether the page came back full. LoadMore does nothing while
        /// it is false.
        /// </summary>
        private bool _canLoadMore;
        /// <summary>
        /// Set by Search and never cleared by Initialize, so every later LoadMore pages through
        /// SearchUsers with the current filters.
        /// </summary>
        private bool _isSearch;

        private MvxObservableCollection<DepartmentEntity> _departments;
        private UserRole _selectedRole;
        private List<UserRole> _roles;
        private DepartmentEntity _selectedDepartment;
        private UserCollection _itemsSource;
        private bool _isLoading;
        private bool _isMoreLoading;
        private string _searchText;
        /// <summary>
        /// Starts as true. UsersChanged compares each pushed user's IsActive with this value.
        /// </summary>
        private bool? _selectedIsActive = true;
        /// <summary>
        /// Count of 1, so Initialize, LoadMore, Search and the merge step in UsersChanged run one
        /// at a time over the offset, _canLoadMore and ItemsSource.
        /// </summary>
        private readonly System.Threading.SemaphoreSlim _blocker = new System.Threading.SemaphoreSlim(1);
        private YesNoCollection _isActiveStates = new YesNoCollection();

        public UsersListViewModel(INotificationHubService notificationHubService,
            IDepartmentCacheService departmentCacheService,
            IUserCacheService userCacheService,
            IPermissionService permissionService)
        {
            _notificationHubService = notificationHubService;
            _departmentCacheService = departmentCacheService;
            _userCacheService = userCacheService;
            _permissionService = permissionService;
            // The hub holds a reference to this handler until OnDestroy detaches it.
            _notificationHubService.OnUsersChanged += UsersChanged;
        }

        protected override void RefreshLocale()
        {
            Title = GetText("UsersTitle");
            base.RefreshLocale();
        }

        /// <summary>
        /// Splits the pushed users into those matching the current active, text, role and
        /// department filters, which are merged in, and those that don't, which are removed by Id.
        /// </summary>
        private async void UsersChanged(object sender, IEnumerable<UserView> users)
        {
            await ServerCommandWrapperService.ServerCommandWrapperParallel(async () =>
            {
                if (users != null && users.Any())
                {
                    // A null SearchText gives null parts, which lets every user pass the text
                    // test. A user passes if any word appears in the name, last name, paternal
                    // name or login.
                    var searchParts = SearchText?.SearchWords();

                    var usersForCurrentFilter = users
                        .Where(x => x.IsActive == SelectedIsActive &&
                                    (searchParts == null ||
                                     searchParts.Any(s => x.Name.Contains(s)) ||
                                     searchParts.Any(s => x.LastName?.Contains(s) ?? false) ||
                                     searchParts.Any(s => x.PaternalName?.Contains(s) ?? false) ||
                                     searchParts.Any(s => x.Login?.Contains(s) ?? false)) &&
                                    (SelectedRole == null || SelectedRole.Role == x.Role))
                        .ToList();

                    // The same active, text and role tests negated. For example, with
                    // SelectedIsActive true, a user pushed as inactive lands here and drops out of
                    // the list.
                    var usersToRemoveIds = users
                        .Where(x => x.IsActive != SelectedIsActive ||
                                    (searchParts != null &&
                                     (!searchParts.Any(s => x.Name.Contains(s)) &&
                                      !searchParts.Any(s => x.LastName?.Contains(s) ?? false) &&
                                      !searchParts.Any(s => x.PaternalName?.Contains(s) ?? false) &&
                                      !searchParts.Any(s => x.Login?.Contains(s) ?? false))) ||
                                    (SelectedRole != null && SelectedRole.Role != x.Role))
                        .Select(x => x.Id).ToList();

                    // Department membership takes a cache lookup, so it is checked only when a
                    // department is selected and some users passed the other filters.
                    if (SelectedDepartment != null && usersForCurrentFilter.Any())
                    {
                        var userDepartmentIds =
                            await _userCacheService.GetUserDepartmentIds(
                                usersForCurrentFilter.Select(x => x.Id).ToList(),
                                SelectedDepartment.Id);

                        // Matching users missing from this department's membership rows are moved
                        // from the add list to the remove list.
                        var usersForSelectedDepartment = userDepartmentIds.Select(x => x.UserId);

                        usersToRemoveIds.AddRange(usersForCurrentFilter
                            .Where(x => !usersForSelectedDepartment.Contains(x.Id))
                            .Select(x => x.Id)
                            .ToList());

                        usersForCurrentFilter = usersForCurrentFilter
                            .Where(x => usersForSelectedDepartment.Contains(x.Id))
                            .ToList();
                    }

                    // The merge waits for any running page load or search, so it cannot interleave
                    // with Search swapping ItemsSource or with LoadMore appending to it.
                    await _blocker.WaitAsync().ConfigureAwait(false);
                    try
                    {
                        // ItemsSource is still null until Initialize has run, and the
                        // null-conditional calls skip the merge then. Removal runs before
                        // HandleRange adds or updates the matching users.
                        ItemsSource?.Remove(usersToRemoveIds);
                        ItemsSource?.HandleRange(usersForCurrentFilter);
                    }
                    finally
                    {
                        _blocker.Release();
                    }
                }
            });
        }

        /// <summary>
        /// Runs on the thread pool and holds the semaphore for the whole first load, so filter
        /// searches and LoadMore queue behind it.
        /// </summary>
        public override async Task Initialize()
        {
            await Task.Run(async () =>
            {
                await _blocker.WaitAsync().ConfigureAwait(false);
                IsLoading = true;

                await ServerCommandWrapperService.ServerCommandWrapperParallel(async () =>
                {
                    var departments = await _departmentCacheService.GetDepartments();
                    Departments = new MvxObservableCollection<DepartmentEntity>(departments);

                    Roles = _permissionService.UserRoles;

                    _currentOffset = 0;

                    var users = await _userCacheService.GetUsers(_currentLimit, _currentOffset);
                    _currentOffset += _currentLimit;

                    ItemsSource = new UserCollection(users, UserComparer.Instance);
                    // A full page means there may be more: 60 returned sets true, 45 sets false.
                    _canLoadMore = users.Count >= _currentLimit;
                });

                IsLoading = false;
                _blocker.Release();
            });
        }

        public MvxObservableCollection<DepartmentEntity> Departments
        {
            get { return _departments; }
            set => SetProperty(ref _departments, value);
        }

        /// <summary>
        /// Each filter setter (role, department, active state) starts a new Search with the other
        /// current filters. Search is async void, so the setter returns before the results arrive.
        /// </summary>
        public UserRole SelectedRole
        {
            get { return _selectedRole; }
            set
            {
                SetProperty(ref _selectedRole, value);
                Search(SearchText, value?.Role, SelectedDepartment?.Id, SelectedIsActive);
            }
        }

        public List<UserRole> Roles
        {
            get { return _roles; }
            set => SetProperty(ref _roles, value);
        }

        public DepartmentEntity SelectedDepartment
        {
            get { return _selectedDepartment; }
            set
            {
                SetProperty(ref _selectedDepartment, value);
                Search(SearchText, SelectedRole?.Role, SelectedDepartment?.Id, SelectedIsActive);
            }
        }

        public bool? SelectedIsActive
        {
            get { return _selectedIsActive; }
            set
            {
                SetProperty(ref _selectedIsActive, value);
                Search(SearchText, SelectedRole?.Role, SelectedDepartment?.Id, SelectedIsActive);
            }
        }

        public YesNoCollection IsActiveStates
        {
            get { return _isActiveStates; }
            set => SetProperty(ref _isActiveStates, value);
        }

        public UserCollection ItemsSource
        {
            get { return _itemsSource; }
            set => SetProperty(ref _itemsSource, value);
        }

        public bool IsLoading
        {
            get { return _isLoading; }
            set => SetProperty(ref _isLoading, value);
        }

        public bool IsMoreLoading
        {
            get { return _isMoreLoading; }
            set => SetProperty(ref _isMoreLoading, value);
        }

        /// <summary>
        /// Setting the text does not search by itself. SearchCommand or ClearSearchCommand does.
        /// </summary>
        public string SearchText
        {
            get { return _searchText; }
            set => SetProperty(ref _searchText, value);
        }

        /// <summary>
        /// Opens the user screen in Update mode for the tapped item's Id.
        /// </summary>
        public IMvxAsyncCommand<UserPOCO> SelectionChangedCommand =>
            _selectionChangedCommand ?? (_selectionChangedCommand =
                new MvxAsyncCommand<UserPOCO>(async item =>
                {
                    await NavigationService.Navigate<UserViewModel, ViewModelParameter>(
                        new ViewModelParameter(new ViewModelOperationParameter
                        {
                            Operation = Operation.Update,
                            Id = item.Id
                        }));
                }));

        private MvxAsyncCommand<UserPOCO> _selectionChangedCommand;


        /// <summary>
        /// Waits its turn on the semaphore, then fetches the page at the current offset, either the
        /// plain list or the search with the current filters, and appends it to the existing
        /// collection.
        /// </summary>
        public MvxCommand LoadMore => _loadMore ?? (_loadMore = new MvxCommand(async () =>
        {
            await _blocker.WaitAsync().ConfigureAwait(false);
            IsMoreLoading = true;

            await ServerCommandWrapperService.ServerCommandWrapperParallelWithoutNotify(async () =>
            {
                // Returning here exits only the wrapped work. IsMoreLoading is still reset and the
                // semaphore is still released below.
                if (!_canLoadMore)
                {
                    return;
                }

                List<UserView> users;

                if (!_isSearch)
                {
                    users = await _userCacheService.GetUsers(_currentLimit, _currentOffset);
                }
                else
                {
                    users = await _userCacheService.SearchUsers(
                        SearchText, _currentLimit, _currentOffset, SelectedRole?.Role ?? RoleEnum.Default,
                        SelectedDepartment?.Id, _selectedIsActive);
                }
                _currentOffset += _currentLimit;

                ItemsSource.HandleRange(users);
                _canLoadMore = users.Count >= _currentLimit;
            });

            IsMoreLoading = false;
            _blocker.Release();
        }));

        private MvxCommand _loadMore;

        /// <summary>
        /// Sets _isSearch and _canLoadMore before waiting for the semaphore. Then it restarts at
        /// offset 0 and replaces ItemsSource with a new collection, dropping every page loaded
        /// before.
        /// </summary>
        private async void Search(string query, RoleEnum? role, string departmentId = null, bool? isActive = null)
        {
            _isSearch = true;
            _canLoadMore = true;

            await _blocker.WaitAsync().ConfigureAwait(false);

            IsLoading = true;
            await ServerCommandWrapperService.ServerCommandWrapperParallel(async () =>
            {
                _currentOffset = 0;

                var users = await _userCacheService.SearchUsers(
                    query, _currentLimit, _currentOffset, role ?? RoleEnum.Default, departmentId, isActive);

                // A new collection rather than a merge, so the users shown are only those returned
                // by this search.
                ItemsSource = new UserCollection(users, UserComparer.Instance);

                _currentOffset += _currentLimit;

                _canLoadMore = users.Count >= _currentLimit;
            });
            IsLoading = false;

            _blocker.Release();
        }

        /// <summary>
        /// Opens the user screen in Create mode, with no Id.
        /// </summary>
        public IMvxAsyncCommand AddNewUserCommand =>
            _addNewUserCommand ?? (_addNewUserCommand = new MvxAsyncCommand(async () =>
            {
                await NavigationService.Navigate<UserViewModel, ViewModelParameter>(
                    new ViewModelParameter(new ViewModelOperationParameter
                    {
                        Operation = Operation.Create,
                    }));
            }));

        private MvxAsyncCommand _addNewUserCommand;

        public IMvxAsyncCommand SearchCommand => _searchCommand ?? (_searchCommand = new MvxAsyncCommand(async () =>
        {
            // Search is async void, so this command completes before the search does.
            Search(SearchText, SelectedRole?.Role, SelectedDepartment?.Id, SelectedIsActive);
        }));

        private MvxAsyncCommand _searchCommand;

        public IMvxAsyncCommand ClearSearchCommand =>
            _clearSearchCommand ?? (_clearSearchCommand = new MvxAsyncCommand(async () =>
            {
                // Clears the text and searches with an empty string while keeping the role,
                // department and active filters.
                SearchText = string.Empty;
                Search(string.Empty, SelectedRole?.Role, SelectedDepartment?.Id, SelectedIsActive);
            }));

        private MvxAsyncCommand _clearSearchCommand;

        public override void OnDestroy()
        {
            base.OnDestroy();
            // Detaches the handler attached in the constructor, so pushed changes no longer reach
            // this instance.
            _notificationHubService.OnUsersChanged -= UsersChanged;
        }
    }
}
