/*
 * Handles the department-dependent data of a call order screen: it searches the department's
 * orderable services page by page, and it reloads discounts, services and cities when the user
 * confirms a department change. It also fills the callout services and the patient addresses. A
 * search holds the shared semaphore _blocker around its load. It records the query, offset and
 * more-available flag so that later paging continues from the search. The address picked is either
 * a location passed into the screen or one returned from the address chooser, which goes to the
 * front of the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Core.Navigation;
using MvvmCross.Core.ViewModels;
using welbeTra.Core.Common.Enums;
using welbeTra.Core.Common.Extensions;
using welbeTra.Core.Common.Helpers;
using welbeTra.Core.Common.Models.ViewModelParameters;
using welbeTra.Core.Units.Addresses.DbViews;
using welbeTra.Core.Units.Addresses.Models;
using welbeTra.Core.Units.Addresses.Services.Abstractions;
using welbeTra.Core.Units.Callouts.Entities;
using welbeTra.Core.Units.Departments.Models;
using welbeTra.Core.Units.Discounts.DbViews;
using welbeTra.Core.Units.Discounts.Services.Abstractions;
using welbeTra.Core.Units.Orders.Models;
using welbeTra.Core.Units.Orders.Services.Abstractions;
using welbeTra.Core.Units.Profile.Models;
using welbeTra.Core.Units.Patients.Services.Abstractions;
using welbeTra.Core.Units.Services.DbViews;
using welbeTra.Core.Units.Services.Services.Abstractions;
using welbeTra.Core.Units.Users.DbViews;
using welbeTra.Core.ViewModels.Abstract;
using welbeTra.Core.ViewModels.Map;
using welbeTra.Core.Units.Companies.Entities;

namespace welbeTra.Core.ViewModels.Orders
{
    public partial class CallOrderViewModel : BaseViewModel
    {
        private async void ExecuteSearchCommand(string query)
        {
            // Queries shorter than three characters change no state and load nothing; for example
            // "ab" returns here while "abc" searches.
            if (query.Length < 3)
                return;

            _isSearch = true;
            _searchQuery = query;
            _canLoadMore = true;

            // Waiting on the shared semaphore keeps this load from interleaving its offset and
            // item source updates with other loads that use _blocker.
            await _blocker.WaitAsync().ConfigureAwait(false);

            IsLoading = true;

            await ServerCommandWrapperService.ServerCommandWrapperParallel(async () =>
            {
                // A new search restarts paging, as the fresh load in InitializeServices does.
                _currentOffset = 0;
                var services = await _departmentServiceInfoCacheService.SearchAvaliableServicesForDepartmentOrder(query, SelectedDepartment?.Id, _currentLimit, _currentOffset);
                // Worked example: with a limit of 20 the first page is read at offset 0 and the
                // offset becomes 20, ready for the next page.
                _currentOffset += _currentLimit;
                ServicesItemsSource = new MvxObservableCollection<DepartmentOrderServiceMaterialView>(services);
                // Paging stays open only on a full page: 20 results with a limit of 20 allow more,
                // while 12 results end it.
                _canLoadMore = services.Count >= _currentLimit;
            });

            IsLoading = false;

            _blocker.Release();
        }

        /// <summary>
        /// When there was no previous department, as on the first selection, nothing is reloaded
        /// here.
        /// </summary>
        private async void HandleSelectedDepartment(DepartmentPOCO department, DepartmentPOCO prevDepartment)
        {
            if (prevDepartment != null)
            {
                // Reselecting the same department only raises the change notification again so the
                // bound view refreshes.
                if (department == prevDepartment)
                {
                    RaisePropertyChanged("SelectedDepartment");
                    return;
                }

                var res = await UserInteractionService.ConfirmAsync(GetText("ChangeDepartmentAlertText"));
                if (!res)
                {
                    // Both the backing field and the property are set back, so the view shows the
                    // previous department again after the user declines.
                    _selectedDepartment = prevDepartment;
                    SelectedDepartment = prevDepartment;
                    return;
                }
                // Only InitCities is awaited; the discount and service reloads continue without
                // this method waiting for them.
                InitializeDiscounts();
                InitializeServices();
                await InitCities();
            }
        }

        private async Task InitializeDiscounts()
        {
            // The department id may be null, and with no selected date today's discounts are
            // requested.
            _discounts = await _discountCacheService.GetDiscountsForOrder((SelectedDepartment?.Id), (SelectedDate ?? System.DateTime.Today));
            foreach (var item in ItemsSource)
            {
                item.DiscountsItemsSource = new MvxObservableCollection<OrderDiscountView>(_discounts);
                // The tab's own discount is preselected; the selection is null when the tab has
                // none or it is not offered any more.
                item.SelectedDiscount = item.DiscountsItemsSource.FirstOrDefault(d => d.Id == item.DiscountId);
            }
        }

        private async Task InitializeCalloutServices()
        {
            // Nothing loads unless both a department and a company are known.
            if (SelectedDepartment != null && _company != null)
            {
                var calloutServices = await _departmentServiceInfoCacheService
                    .GetAvaliableServicesForDepartmentCallout(_company.CalloutServiceCategoryId, SelectedDepartment.Id);
				CalloutServicesItemsSource = new MvxObservableCollection<DepartmentCalloutServiceMaterialView>(calloutServices);

                var selectedCalloutServices = await _calloutServiceCacheService.GetCalloutServices(_id);
                // Callout services already stored for this order are matched to the available list
                // by ServiceId, so stored ones no longer offered are left out of the selection.
                if (selectedCalloutServices != null && selectedCalloutServices.Any())
                {
                    SelectedCalloutServices = new MvxObservableCollection<DepartmentCalloutServiceMaterialView>(
                        CalloutServicesItemsSource.Where(cs => selectedCalloutServices.Any(scs => scs.ServiceId == cs.Service.ServiceId)));
                }
            }
        }

        private async Task InitializeAddresses()
        {
            AddressView initialAddress = null;

            if (_locationParameter != null)
            {
                initialAddress = new AddressView
                {
                    Id = Guid.NewGuid().ToString(),
                    Latitude = _locationParameter.Lat,
                    Longitude = _locationParameter.Lon,
                    Description = _locationParameter.Address
                };
            }

            var addresses = await _addressCacheService.GetPatientAddressViews(_initialPatientId);


            // The location passed into the screen is added before the patient's saved addresses.
            if (initialAddress != null)
                PatientAddresses.HandleRange(new List<AddressView> {initialAddress});

            if (addresses != null && addresses.Any())
                PatientAddresses.HandleRange(addresses);

            // The passed-in location is selected only when one was passed in; otherwise nothing
            // is selected.
            SelectedAddress = PatientAddresses.FirstOrDefault(p => initialAddress != null && p.Id == initialAddress.Id);
        }

        /// <summary>
        /// Opens the address chooser with the current city name and the department's region, then
        /// adds the returned location as a new main address and selects it.
        /// </summary>
        async Task SearchCity()
        {
            var chooseAddressParameter = new ViewModelParameter(new CalloutAddressParameter
            {
                CityName = SelectedCity?.NameUa,
                RegionName = SelectedDepartment?.RegionName
            });

            var result = await NavigationService.Navigate<ChooseAddressViewModel,
                ViewModelParameter, ViewModelResult>(chooseAddressParameter);

            var parameter = result?.Deserialize<LocationParameter>();

            // A cancelled chooser or a result that does not deserialize to a location leaves the
            // list and selection unchanged.
            if (parameter == null)
                return;

            var address = new AddressPOCO
            {
                Id = Guid.NewGuid().ToString(),
                Latitude = parameter.Lat,
                Longitude = parameter.Lon,
                Description = parameter.Address,
                IsMain = true
            };

            // Inserting at index 0 is what lets FirstOrDefault below select the new address.
            PatientAddresses.Insert(0, address);

            SelectedAddress = PatientAddresses.FirstOrDefault();

        }

    }
}
