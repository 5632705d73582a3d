/*
 * Runs the setup and commands of a callout order screen. On initialization it loads the current
 * user, the departments the profile may use and the cities of the selected department, all at
 * once. When a patient uuid is set, it then fills the first order's patient and addresses, calls
 * SetProperties and loads nurses for the selected city and date. The commands add and remove order
 * tabs, open modals that create doctors and patients, and search patients or nomenclatures. Every
 * command property builds a new MvxCommand each time it is read.
 */
using System;
using System.Linq;
using welbeTra.Core.Common.Enums;
using welbeTra.Core.Common.Models;
using MvvmCross.Core.Navigation;
using MvvmCross.Core.ViewModels;
using welbeTra.Core.Common.Collections;
using System.Collections.Generic;
using welbeTra.Core.Units.Patients.Models;
using System.Threading.Tasks;
using welbeTra.Core.Units.Orders.Models;
using welbeTra.Core.Units.Cities.Models;
using welbeTra.Core.ViewModels.Modals;
using welbeTra.Core.ViewModels.Abstract;
using welbeTra.Core.Units.Applications.Models;
using welbeTra.Core.Helpers;
using welbeTra.Core.Converters;
using welbeTra.Core.Units.Users.ApiViews;
using welbeTra.Core.ViewModels.StaticUns;
using welbeTra.Core.Units.Externals.Services;
using welbeTra.Core.Controls;
using welbeTra.Core.Units.Addresses.Models;
using welbeTra.Core.Units.Addresses.DbViews;
using welbeTra.Core.Units.Staffers.Models;

namespace welbeTra.Core.ViewModels.Orders
{
    public partial class CallOrderViewModel : BaseViewModel
    {
        #region Commands
        public MvxCommand GetNurseForSelectedDayCommand => new MvxCommand(OnGetNurseForSelectedDayAsync);

        public MvxCommand<OrderCompletionPOCO> DeleteTabCommand => new MvxCommand<OrderCompletionPOCO>(OnDeleteTab);

        public MvxCommand CreateNewTabCommand => new MvxCommand(async () => await OnCreateNewTabCommand());

        public MvxCommand SearchPatientsCommand => new MvxCommand(OnSearchPatientsCommand);

        public MvxCommand SearchNomenclaturesCommand => new MvxCommand(OnSearchNomenclaturesAsync);

        public MvxCommand<OrderCompletionPOCO> CreateDoctorCommand => new MvxCommand<OrderCompletionPOCO>(OnCreateDoctorAsync);

        public MvxCommand<OrderCompletionPOCO> CreatePatientCommand => new MvxCommand<OrderCompletionPOCO>(OnCreatePatientAsync);
        #endregion  Commands

        #region Overrides
        public override async Task InitializeAsync(TabParameters tabParameters)
        {
            // The three loads start together, and WhenAll waits for each of them; an exception
            // from any one is raised here.
            await Task.WhenAll
            (
                LoadDependenciesOnInitialization(),
                GetDepartmentsAsync(),
                GetCitiesForSelectedDepartment()
            );

            // This step needs ItemsSource to already hold an order with at least one blood test,
            // because the patient is written into ItemsSource[0].BloodTests[0].
            if (!string.IsNullOrEmpty(_patientUuid))
            {
                await ProcessHavingPatientIdAsync();
            }

            SetProperties();

            // This is an async void call that is not awaited, so InitializeAsync can finish before
            // the nurse list arrives.
            OnGetNurseForSelectedDayAsync();
        }
        #endregion

        #region Methods
        #region CommandsMethods

        private async Task ProcessHavingPatientIdAsync()
        {
            // The cached patient is used, not one looked up by _patientUuid; a null cache leaves
            // the order and the addresses as they were.
            var patient = await _patientCacheService.GetPatientCacheAsync();

            if (patient != null)
            {
                _doctorId = patient.FamilyDoctorId;
                ItemsSource[0].BloodTests[0].Patient = new PatientPOCO(patient);

                // SetPatientAddresses receives the patient's Id as the id to look up and select.
                await SetPatientAddresses(ItemsSource[0].BloodTests[0].Patient.Id);
            }
        }

        private async Task SetPatientAddresses(string addressId)
        {
            // When there is no callout address for the id, PatientAddresses and SelectedAddress
            // stay unchanged.
            var address = await _addressCacheService.GetAddressForCallout(addressId);

            if (address != null)
            {
                // The list is gathered from the PatientId of every order tab, not just the first
                // one.
                var addresses = await _addressCacheService
                    .GetPatientsAddressViews(ItemsSource.Select(x => x.PatientId));

                // Any cached entry that has the same id is dropped, and the callout address is
                // appended in its place. For example, [A, B] with id B becomes [A, B'], so only
                // one entry carries that id.
                var foundAddress = addresses.FirstOrDefault(x => x.Id == addressId);

                if (foundAddress != null)
                {
                    addresses.Remove(foundAddress);
                }

                addresses.Add(address);

                var addressPocos = addresses.Select(x => new AddressPOCO(x)).ToList();

                // Marks the address with the requested id as the main one before the collection is
                // built.
                addressPocos.FirstOrDefault(x => x.Id == addressId).IsMain = true;

                PatientAddresses = new RangedCollection<AddressPOCO, AddressView>(addressPocos, Units.Addresses.Comparers.AddressComparer.Instance);
                SelectedAddress = PatientAddresses.FirstOrDefault(x => x.Id == addressId);
            }
        }

        private async Task LoadDependenciesOnInitialization()
        {
            var userDict = new Dictionary<string, string>();

            // When Profile is null the value is null. The dictionary is serialized into the user
            // filter, and the department relation is expanded in the result.
            userDict.Add("Id", _profileService.Profile?.Id);

            var query = new Dictionary<string, IList<string>>
                {
                    { "user", new[] {  Api.QueryBuilder.Json(userDict) } },
                    { "expand", new[] { "department" } }
                };

            var operationResult = await STUsersApi.GetSingle(query);
            if (operationResult.OperationSucceeded)
            {
                // Only the first result is kept; when the call fails, _user keeps whatever value
                // it had before.
                _user = operationResult.Result.ElementAt(0);
            }
        }

        private async Task GetDepartmentsAsync()
        {
            var departmentVeiws = await _departmentCacheService
                .GetCalloutDepartmentViewsByIds(_profileService.Profile?.DepartmentIds);

            // The list is limited to the profile's DepartmentIds and rebuilt on every call.
            DepartmentItemsSource = new Units.Departments.Collections.DepartmentCollection(departmentVeiws.Select(x => new Units.Departments.Models.DepartmentPOCO(x)), Units.Departments.Comparers.DepartmentComparer.Instance);

            // Preselects the department passed in through _departmentId, or null when no
            // department matches.
            if (!string.IsNullOrEmpty(_departmentId))
                SelectedDepartment = DepartmentItemsSource.FirstOrDefault(x => x.Id == _departmentId);
        }

        private async Task GetCitiesForSelectedDepartment()
        {
            // Without a department there are no cities, so both the list and the selection are
            // cleared.
            if (SelectedDepartment == null)
            {
                CityItemsSource = null;
                SelectedCity = null;
                return;
            }

            var cityEntities = await _cityCacheService.GetCitiesForDepartment(SelectedDepartment?.Id);

            CityItemsSource = new Units.Cities.Collections.CityCollection(cityEntities.Select(x => new CityPOCO(x)), Units.Cities.Comparers.CityComparer.Instance);
            var city = CityItemsSource.FirstOrDefault(x => x.Id == _cityId);

            // Prefers the city in _cityId and otherwise falls back to the first city; the result
            // is null when the department has no cities.
            SelectedCity = city ?? CityItemsSource.FirstOrDefault();
        }

        private async void OnGetNurseForSelectedDayAsync()
        {
            // With no city selected, the nurse list is left untouched. SelectedDate must have a
            // value, or .Value throws.
            if (SelectedCity != null)
            {
                var result = await _scheduleOperationService.GetNurcesForSelectedDay(SelectedCity.Id, SelectedDate.Value);

                if (!result.OperationSucceeded)
                {
                    // A failed request empties the list instead of keeping nurses from an earlier
                    // date or city.
                    UserItemsSource = null;
                    return;
                }

                UserItemsSource = result.Result;

                // Reselects the responsible user from _responsibleUserId; if that user is not
                // among the returned nurses, the selection becomes null.
                if (!string.IsNullOrEmpty(_responsibleUserId))
                    SelectedResponsibleUser = UserItemsSource.FirstOrDefault(x => x.Id == _responsibleUserId);
            }
        }

        private async void OnDeletePatient()
        {
            if (SelectedTab != null)
            {
                var modalText = GetText("SureToDeleteTheSelectedPatient");
                // The patient is cleared only after the user confirms.
                var confirm = await UserInteractionService.ConfirmAsync(modalText);

                if (confirm)
                    SelectedTab.Patient = null;
            }
        }

        private async void OnDeleteTab(OrderCompletionPOCO order)
        {
            if (order != null)
            {
                var modalText = GetText("SureToDeleteThisOrder");
                var confirm = await UserInteractionService.ConfirmAsync(modalText);

                if (confirm)
                {
                    // Removing a tab changes the order count, so the callout length is
                    // recalculated straight after.
                    ItemsSource.Remove(order);
                    SetSelectedCalloutLength();
                }
            }
        }

        private async Task OnCreateNewTabCommand()
        {
            // A new tab is created in Create mode and initialized with the screen's department
            // before it is shown.
            var order = new OrderCompletionPOCO(new ViewModelOperationParameter() { Operation = Operation.Create });

            await order.Initialize(_departmentId);

            order.EditOrderPermission = new EditOrderPermission();

            if (_discounts != null)
                order.DiscountsItemsSource = new MvxObservableCollection<Units.Discounts.DbViews.OrderDiscountView>(_discounts);

            ItemsSource.Add(order);
            // Selects the new tab and recalculates the callout length for the extra order.
            SelectedTab = order;
            SetSelectedCalloutLength();
        }

        private async void OnSearchPatientsCommand()
        {
            // Runs only when a tab with a patient is selected; the patient's full name becomes the
            // search text. The navigation call is not awaited.
            if (SelectedTab != null && SelectedTab.Patient != null)
            {
                var text = SelectedTab.Patient.FullName;
                Navigator.Navigate<SearchPatientLeeViewModel, string>(text);
            }
        }

        private async void OnSearchNomenclaturesAsync()
        {
            // Only resets paging; no search or navigation happens here.
            _currentOffset = 0;
        }

        private async void OnCreateDoctorAsync(OrderCompletionPOCO order)
        {
            // Runs only for an order that has no doctor yet. After the modal closes, its Staffer
            // supplies both Doctor and DoctorId.
            if (order != null && order.Doctor == null)
            {
                var modal = new DoctorModalViewModel(new ViewModelOperationParameter { Operation = Operation.CreateFromAbstract });

                if (SelectedDepartment != null)
                {
                    modal.SelectedDepartment = SelectedDepartment;
                }

                await Navigator.Navigate(modal);
                order.Doctor = new StafferPOCO(modal.Staffer);

                order.DoctorId = modal.Staffer.Id;
            }
        }

        private async void OnCreatePatientAsync(OrderCompletionPOCO order)
        {
            if (order != null && order.Patient == null)
            {
                // Runs only when the order has no patient; the modal's Patient is assigned once
                // navigation returns.
                var modal = new PatientModalViewModel(new ViewModelOperationParameter { Operation = Operation.CreateFromAbstract });

                await Navigator.Navigate(modal);

                order.Patient = modal.Patient;
            }
        }
        #endregion CommandsMethods

        #region SupportMethods

        private async void NavigateToSearchNomenclaturesModal(string query)
        {
            _currentOffset = 0;
            // The modal calls this delegate to load the first page. It resets the offset to 0,
            // fetches up to _currentLimit services for the selected department, then moves the
            // offset forward by the limit for the next page.
            var modal = new NomenclatureSearchViewModel
            {
                OnSearchNomenclaturesParallel = new Func<OperationViewModel, Task>
                    (
                    async (vm) => await ServerCommandWrapperService.ServerCommandWrapperParallel(async () =>
                    {
                        _currentOffset = 0;

                        var departmentOrderServiceMaterialFound =
                            await _departmentServiceInfoCacheService.SearchAvaliableServicesForDepartmentOrder(query, SelectedDepartment?.Id, _currentLimit, _currentOffset);

                        _currentOffset = _currentOffset + _currentLimit;

                        ServicesItemsSource = new MvvmCross.Core.ViewModels.MvxObservableCollection<Units.Services.DbViews.DepartmentOrderServiceMaterialView>(departmentOrderServiceMaterialFound);

                        // A full page suggests more results may exist. With a limit of 20 and 20
                        // items returned, _canLoadMore is true and the offset becomes 20; with 12
                        // items returned, it is false.
                        _canLoadMore = departmentOrderServiceMaterialFound.Count >= _currentLimit;
                    })
                    )
            };

            await Navigator.Navigate(modal);
        }
        #endregion SupportMethods
        #endregion Methods
    }
}
