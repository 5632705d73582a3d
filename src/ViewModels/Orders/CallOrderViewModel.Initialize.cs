/*
 * Prepares a callout order screen and its paged list of services. Initialize loads the company,
 * the responsible user and the addresses. It then either starts a new callout from the passed-in
 * date and the signed-in profile, or rebuilds an existing one, turning each linked order into an
 * OrderCompletionPOCO tab with edit permissions. InitializeServices and OnLoadMoreServices share
 * _currentOffset, _currentLimit, _canLoadMore and _isSearch, and _blocker makes them run one at a
 * time. InitializeServices resets the offset, so it must run before OnLoadMoreServices appends
 * further pages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using Newtonsoft.Json;
using welbeTra.Core.Common.Enums;
using welbeTra.Core.Common.Helpers;
using welbeTra.Core.Common.Models;
using welbeTra.Core.Resources;
using welbeTra.Core.ViewModels.Abstract;
using welbeTra.Core.Units.Callouts.DbViews;
using welbeTra.Core.Units.Callouts.Entities;
using welbeTra.Core.Units.Callouts.Models;
using welbeTra.Core.Units.Callouts.Services;
using welbeTra.Core.Units.Companies.Entities;
using welbeTra.Core.Units.Companies.Services;
using welbeTra.Core.Units.Financial.Models;
using welbeTra.Core.Units.Financial.Services;
using welbeTra.Core.Units.Profile.Models;
using welbeTra.Core.Units.Services.DbViews;
using welbeTra.Core.Units.Services.Entities;
using welbeTra.Core.Units.Services.Services;
using welbeTra.Core.Units.Users.DbViews;
using welbeTra.Core.Units.Users.Entities;
using welbeTra.Core.Units.Users.Services;
using welbeTra.Core.Units.Orders.Models;
using System.Threading.Tasks;

namespace welbeTra.Core.ViewModels.Orders
{
    public partial class CallOrderViewModel : BaseViewModel
    {
        /// <summary>
        /// Loads the company and responsible user for both modes, then splits: Create starts from
        /// the passed-in date and the current profile; any other operation rebuilds the screen from
        /// the stored callout. Both then load the callout services, discounts and service list, and
        /// a new callout gets its first tab.
        /// </summary>
        public override async Task Initialize()
        {
            _company = await _companyCacheService.GetCompany(_profileService.Profile.CompanyId);
            // CreationDateTime starts at now; for an existing callout it is overwritten from the
            // stored record below.
            CreationDateTime = DateTime.Now;
            ResponsibleUser = await _userCacheService.GetUserView(_responsibleUserId);
            // The passed-in location and the calling patient's addresses come first, so a saved
            // callout address loaded below is selected over them.
            await InitializeAddresses();

            if (_operation == Operation.Create)
            {
                // The saved date and the displayed date both start from the date passed in.
                SavedSelectedDate = _initialDateTime;
                SelectedDate = _initialDateTime;

                var user = _profileService.Profile;
                // Name parts are joined as last, first and paternal name; with a null profile the
                // result is two spaces.
                UserFullName = $"{user?.LastName} {user?.Name} {user?.PaternalName}";

                await InitDepartments();
                await InitCities();
            }
            else
            {
                var order = await _calloutCacheService.GetCalloutEntity(_id);

                UserFullName = order.CreatorFullName;
                Refunded = order.Refunded;
                CreationDateTime = (order.CreationDateTime ?? DateTime.Now);
                SelectedDate = order.SheduledDateTime;
                // The backing field is written directly and the change is raised by hand, so
                // bindings still see the new saved date.
                _savedSelectedDate = order.SheduledDateTime;
                RaisePropertyChanged(nameof(SavedSelectedDate));
                Status = order.Status;
                SetWorkScheduleTimes(SavedSelectedDate);

                // Ids from the stored callout replace the navigation values before the department
                // and city lookups run.
                _responsibleUserId = order.ResponsibleUserId;
                _departmentId = order.DepartmentId;
                _cityId = order.CityId;
                _creatorId = order.CreatorId;

                await InitDepartments();
                await InitCities();

                var calloutOrders = await _calloutOrderCacheService.GetCalloutOrders(_id);

                foreach (var calloutOrder in calloutOrders)
                {
                    // Each order linked to the callout is opened in Update mode by its own id and
                    // initialized against the callout's department.
                    var expressOrderCompletionPoco = new OrderCompletionPOCO(new ViewModelOperationParameter()
                    {
                        Id = calloutOrder.OrderId,
                        Operation = Operation.Update
                    });
                    await expressOrderCompletionPoco.Initialize(_departmentId);

                    // An order without a permission object gets a default one, which is then
                    // filled with the order's status and the current user's role.
                    var permission = expressOrderCompletionPoco.EditOrderPermission ?? new EditOrderPermission();

                    permission.OrderStatus = expressOrderCompletionPoco.Status;
                    permission.UserRole = _permissionService.Role;

                    if (expressOrderCompletionPoco.OrderType == OrderTypes.Repeat)
                        permission.IsOrderRepeat = true;

                    expressOrderCompletionPoco.EditOrderPermission = permission;

                    ItemsSource.Add(expressOrderCompletionPoco);
                }

                await InitSavedCalloutAddresses(order.AddressId);

                // Selects the first order tab, or null when the callout has no orders.
                SelectedTab = ItemsSource.FirstOrDefault();

                // A stored execution time of 0 is treated as unset and replaced by the value from
                // SetSelectedCalloutLength.
                if (order.CalloutExecutionTime == 0)
                    SetSelectedCalloutLength();
                else
                    SelectedCalloutLength = order.CalloutExecutionTime;
            }

            // These steps run in both modes and in this order; InitializeServices pages by
            // SelectedDepartment, so it runs after departments are loaded.
            await InitData();
            await InitializeCalloutServices();
            await InitializeDiscounts();
            await InitializeServices();

            SetWorkScheduleTimes(SavedSelectedDate);

            if (_operation == Operation.Create)
            {
                // Only a new callout gets a fresh tab here; an existing callout already has tabs
                // built from its stored orders.
                await CreateNewTab();
            }
        }

        /// <summary>
        /// Обработка нажатия на 
        /// поле "Дата и время"
        /// </summary>
        public async void OnDateClick()
        {
            // Toggles the calendar, so a second click closes it.
            ShowOpenCalendar = !ShowOpenCalendar;
        }

        public async Task InitializeServices()
        {
            // Waits on _blocker so a first-page load never overlaps OnLoadMoreServices, which
            // changes the same offset and collection.
            await _blocker.WaitAsync().ConfigureAwait(false);

            IsLoading = true;

            await ServerCommandWrapperService.ServerCommandWrapperParallel(async () =>
            {
                // Leaves search mode and restarts at offset 0; with a limit of 20, the first call
                // fetches items 0 to 19 and moves the offset to 20.
                _isSearch = false;
                _currentOffset = 0;

                var services = await _departmentServiceInfoCacheService.GetAvaliableServicesForDepartmentOrder(SelectedDepartment?.Id, _currentLimit, _currentOffset);

                _currentOffset += _currentLimit;

                // The collection is replaced rather than cleared, so bound lists receive a new
                // source.
                ServicesItemsSource = new MvxObservableCollection<DepartmentOrderServiceMaterialView>(services);
                // A page shorter than the limit marks the end of the list; a full page allows
                // another request, which may come back empty.
                _canLoadMore = services.Count >= _currentLimit;
            });

            IsLoading = false;

            _blocker.Release();
        }

        public async void OnLoadMoreServices()
        {
            await _blocker.WaitAsync().ConfigureAwait(false);

            IsMoreLoading = true;

            await ServerCommandWrapperService.ServerCommandWrapperParallelWithoutNotify(async () =>
            {
                // Once a short page has been seen, no request is made, but the loading flag and
                // the lock are still released after the wrapper returns.
                if (!_canLoadMore)
                {
                    return;
                }

                List<DepartmentOrderServiceMaterialView> services;

                // Paging follows the mode of the current list, so search results continue with the
                // same search query and department.
                if (_isSearch)
                    services = await _departmentServiceInfoCacheService.SearchAvaliableServicesForDepartmentOrder(_searchQuery, SelectedDepartment?.Id, _currentLimit, _currentOffset);
                else
                    services = await _departmentServiceInfoCacheService.GetAvaliableServicesForDepartmentOrder(SelectedDepartment?.Id, _currentLimit, _currentOffset);

                // The offset moves by the limit, not by the number of items returned; after two
                // pages with a limit of 20, the next request starts at 40.
                _currentOffset += _currentLimit;

                foreach (var service in services)
                    ServicesItemsSource.Add(service);

                _canLoadMore = services.Count >= _currentLimit;
            });

            IsMoreLoading = false;

            _blocker.Release();
        }

        /// <summary>
        /// Очищение автоочистка
        /// </summary>
        public async Task OnResetSearchClick()
        {
            // Clears the search text before reloading, so the list returns to the unfiltered first
            // page.
            SearchText = string.Empty;

            InitializeServices();
        }

        public async Task CreateNew()
        {
            // Delegates to CreateNewTab, the same step Initialize uses for a new callout.
            await CreateNewTab();
        }
    }
}
