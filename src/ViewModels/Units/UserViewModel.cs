/*
 * Backs a screen for creating or editing one user account, including login, password, role,
 * profile, company and department links, service zone and address list. Prepare reads the
 * operation and user id, Initialize then fills the bound properties from the cache services or
 * sets create defaults, and the commands edit those properties in place. NeedUpdate and
 * CheckFields compare the edited values with the entities loaded in Initialize. SaveChanges
 * validates and sends them to the operation service. SaveCommand and CanClose decide whether
 * closing skips saving, saves first, or keeps the screen open.
 */
using welbeTra.Core.Common.Enums;
using welbeTra.Core.Common.Extensions;
using welbeTra.Core.Common.Helpers;
using welbeTra.Core.Common.Models;
using welbeTra.Core.Common.Models.Messages;
using welbeTra.Core.Common.Models.ViewModelParameters;
using welbeTra.Core.Helpers;
using welbeTra.Core.PlatformAbstractions;
using welbeTra.Core.Units.Companies.Entities;
using welbeTra.Core.Units.Departments.Entities;
using welbeTra.Core.Units.Permissions.Abstractions;
using welbeTra.Core.Units.Permissions.Enums;
using welbeTra.Core.Units.Permissions.Factories;
using welbeTra.Core.Units.Users.Entities;
using welbeTra.Core.Units.Users.Enums;
using welbeTra.Core.Units.Users.Helpers;
using welbeTra.Core.Units.Users.Models;
using welbeTra.Core.Units.Users.Services.Abstractions;
using welbeTra.Core.ViewModels.Abstract;
using welbeTra.Core.ViewModels.Map;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace welbeTra.Core.ViewModels.Units
{
    /// <summary>
    /// The entities kept from Initialize (_user, _userProfile, _savedServiceZone,
    /// _savedUserAddresses) act as the baseline for change detection, so they stay null in create
    /// mode and in any part the cache did not return.
    /// </summary>
    public class UserViewModel : BaseViewModel
    {
        readonly IUserCacheService _userCacheService;
        readonly IUserOperationService _userOperationService;
        readonly IPermissionService _permissionService;
        readonly IUserCompanyDepartmentsService _userCompanyDepartmentsService;

        public UserViewModel(IUserCacheService userCacheService,
                                        IUserOperationService userOperationService,
                                        IPermissionService permissionService,
                                        IUserCompanyDepartmentsService userCompanyDepartmentsService)
        {
            _userCacheService = userCacheService;
            _userOperationService = userOperationService;
            _permissionService = permissionService;
            _userCompanyDepartmentsService = userCompanyDepartmentsService;

            // The handlers are attached to the instance created by the field initializer of
            // UserCompanyDepartmentData; an instance later assigned through the property setter
            // does not get them.
            UserCompanyDepartmentData.OnCompanyChanged += UserCompanyChanged;
            UserCompanyDepartmentData.OnDepartmentChanged += UserDepartmentChanged;

            // The subscription token goes into Subscriptions so the base class keeps it alive for
            // the view model's lifetime; each message removes the given address object from the
            // list.
            Subscriptions.Add(Messenger.Subscribe<RemoveUserAddressMessage>(msg =>
            {
                RemoveUserAddres(msg.UserAddress);
            }));
        }

        UserEntity _user;
        UserProfileEntity _userProfile;
        ServiceZoneEntity _savedServiceZone;
        List<UserAddressEntity> _savedUserAddresses;

        string _userId;

        Operation _operation;

        /// <summary>
        /// Runs before Initialize, which depends on _operation and _userId being set here from the
        /// serialized ViewModelOperationParameter; CanEditView also decides later whether CanClose
        /// checks for unsaved changes.
        /// </summary>
        public override void Prepare(ViewModelParameter parameter)
        {
            base.Prepare(parameter);
            CanEditView = _permissionService.CanEditData(DataItem.Users);
            var viewModelParameter = parameter.Deserialize<ViewModelOperationParameter>();
            _operation = viewModelParameter.Operation;
            _userId = viewModelParameter.Id;
        }

        protected override void RefreshLocale()
        {
            Title = GetText("UserTitle");
            base.RefreshLocale();
        }

        /// <summary>
        /// In create mode only the pick lists and defaults are filled and the method returns early,
        /// so every saved-state field stays null; in update mode the user, then company and
        /// department data, service zone, addresses and profile are loaded in that order.
        /// </summary>
        public override async Task Initialize()
        {
            await ServerCommandWrapperService.ServerCommandWrapperParallel(async () =>
            {
                Roles = _permissionService.UserRoles;
                Genders = GenderHelper.GetGenders();
                NurceCategories = NurceCategoryHelper.GetNurceCategories();
                if (_operation == Operation.Create)
                {
                    // With exactly one selectable role it is preselected through the setter, which
                    // finds no previous role, so no confirmation is shown and ReinitDataForRole
                    // runs for that role.
                    if (Roles.Count == 1)
                    {
                        SelectedRole = Roles.FirstOrDefault();
                    }
                    DisplayDate = DateTime.Today;
                    return;
                }
                _user = await _userCacheService.GetUser(_userId);
                if (_user.Role != RoleEnum.Default)
                {
                    // The backing field is set directly so the setter's confirmation prompt and
                    // department reinitialisation are skipped while loading; the explicit
                    // notification then updates the view.
                    _selectedRole = UserRoleFactory.GetCurrentRole(_user.Role);
                    RaisePropertyChanged(() => SelectedRole);
                }
                Login = _user.Login;
                IsActiveData.SetIsActive(_user.IsActive);
                // Company, department and responsible city data depend on the loaded role and
                // company, so this call must follow the _user load above.
                await _userCompanyDepartmentsService.InitData(UserCompanyDepartmentData,
                                                              _userId,
                                                              _user.CompanyId,
                                                              _user.Role,
                                                              _user.ResponsibleCityId);
                _savedServiceZone = await _userCacheService.GetUserServiceZone(_userId);
                if(_savedServiceZone != null)
                {
                    // The saved zone's Distance is carried in the Zoom field of LocationParameter,
                    // and SaveChanges maps Zoom back to Distance.
                    ServiceZone = new LocationParameter
                    {
                        Address = _savedServiceZone.Description,
                        Lat = _savedServiceZone.Lat,
                        Lon = _savedServiceZone.Lon,
                        Zoom = _savedServiceZone.Distance
                    };
                }
                _savedUserAddresses = await _userCacheService.GetUserAddresses(_userId);
                // UserAddresses stays null when the cache returns nothing or an empty list, and
                // AddUserAddressCommand creates the collection on first use.
                if(_savedUserAddresses != null && _savedUserAddresses.Any())
                {
                    UserAddresses = new MvxObservableCollection<UserAddressPOCO>(_savedUserAddresses.Select(x => new UserAddressPOCO(x)));
                }

                _userProfile = await _userCacheService.GetUserProfile(_userId);
                if (_userProfile != null)
                {
                    LastName = _userProfile.LastName;
                    PaternalName = _userProfile.PaternalName;
                    Name = _userProfile.Name;
                    // The phone is stored in raw form so CheckFields and SaveChanges, which also
                    // call RawPhoneNumber, compare and send the same normalised value.
                    Phone = _userProfile.Phone.RawPhoneNumber();
                    Email = _userProfile.Email;
                    Comment = _userProfile.Comment;
                    CurrentGender = GenderHelper.GetCurrentGenderString(_userProfile.Gender);
                    // The nurse category is read from the user entity, not the profile, but is
                    // applied only when a profile exists.
                    CurrentNurceCategory = NurceCategoryHelper.GetCurrentNurceCategoryString(_user.NurceCategory);

                    SelectedDate = _userProfile.Birthday;
                    DisplayDate = SelectedDate;
                }
            });
        }
        IsActiveData _isActiveData = new IsActiveData();
        public IsActiveData IsActiveData
        {
            get{ return _isActiveData; }
            set { SetProperty(ref _isActiveData, value); }
        }

        string _login;
        public string Login
        {
            get { return _login; }
            set { SetProperty(ref _login, value); }
        }

        string _password;
        public string Password
        {
            get { return _password; }
            set { SetProperty(ref _password, value); }
        }

        string _confirmPassword;
        public string ConfirmPassword
        {
            get { return _confirmPassword; }
            set { SetProperty(ref _confirmPassword, value); }
        }

        MvxObservableCollection<UserAddressPOCO> _userAddresses;
        public MvxObservableCollection<UserAddressPOCO> UserAddresses
        {
            get { return _userAddresses; }
            set { SetProperty(ref _userAddresses, value); }
        }

        UserRole _selectedRole;
        public UserRole SelectedRole
        {
            get
            {
                return _selectedRole;
            }
            set
            {
                // The previous role is looked up in Roles by the enum value of the current
                // selection before the field is overwritten; it is null when nothing was selected
                // yet or no entry has that value.
                var prevRole = Roles.FirstOrDefault(x => x.Role == SelectedRole?.Role);
                SetProperty(ref _selectedRole, value);
                // Runs on every assignment, including the reassignment made when a role change is
                // declined.
                CheckChangeUserRole(value, prevRole);
            }
        }
        /// <summary>
        /// Called from the RemoveUserAddressMessage subscription; removal matches the object in the
        /// collection, not its description.
        /// </summary>
        void RemoveUserAddres(UserAddressPOCO userAddress)
        {
            UserAddresses.Remove(userAddress);
        }

        MvxAsyncCommand _addDepartmentServiceInfoCommand;
        public IMvxAsyncCommand AddUserAddressCommand
        {
            get
            {
                // The address picked through ChooseAddress is wrapped in a UserAddressPOCO and
                // appended; the collection is created on the first add because it may still be
                // null after Initialize.
                return _addDepartmentServiceInfoCommand ?? (_addDepartmentServiceInfoCommand = new MvxAsyncCommand(async () =>
                {
                    if (Address == null)
                    {
                        await AsyncAlertFromResources("ChooseAddressErrorText");
                        return;
                    }

                    await ServerCommandWrapperService.ServerCommandWrapperParallel(async () =>
                    {
                        if (UserAddresses == null)
                        {
                            UserAddresses = new MvxObservableCollection<UserAddressPOCO>(new UserAddressPOCO[]
                            {
                                new UserAddressPOCO(Address)
                            });
                        }
                        else
                        {
                            UserAddresses.Add(new UserAddressPOCO(Address));
                        }
                        // Clearing Address means a second tap without a new pick hits the alert
                        // above instead of adding the same address again.
                        Address = null;
                    });
                }));
            }
        }

        /// <summary>
        /// async void, so the setter does not wait for the prompt or reinitialisation; SelectedRole
        /// already shows the new value while the user is asked.
        /// </summary>
        async void CheckChangeUserRole(UserRole role, UserRole prevRole)
        {
            if (prevRole != null)
            {
                // Reselecting the same role only re-raises the notification so the view stays in
                // sync, with no prompt or reload.
                if (role == prevRole)
                {
                    RaisePropertyChanged(() => SelectedRole);
                    return;
                }
                bool confirmChangeRole = await UserInteractionService.ConfirmAsync(GetText("ChooseRoleAlertString"));
                if (!confirmChangeRole)
                {
                    // When the change is declined, the field is restored first so the nested
                    // setter call finds prevRole as the previous role; that call then takes the
                    // equal branch above and only notifies, so the revert neither prompts again
                    // nor reloads data.
                    _selectedRole = prevRole;
                    SelectedRole = prevRole;
                    return;
                }
            }
            // Reached on an accepted change or a first selection; the department data is rebuilt
            // for the new role.
            await _userCompanyDepartmentsService.ReinitDataForRole(UserCompanyDepartmentData, role.Role);
        }

        List<UserRole> _roles;
        public List<UserRole> Roles
        {
            get { return _roles; }
            set { SetProperty(ref _roles, value); }
        }

        long _lastLogin;
        public long LastLogin
        {
            get
            {
                return _lastLogin;
            }
            set { SetProperty(ref _lastLogin, value); }
        }

        string _lastName;
        public string LastName
        {
            get
            {
                return _lastName;
            }
            set { SetProperty(ref _lastName, value); }
        }

        string _name;
        public string Name
        {
            get
            {
                return _name;
            }
            set { SetProperty(ref _name, value); }
        }

        string _paternalName;
        public string PaternalName
        {
            get
            {
                return _paternalName;
            }
            set { SetProperty(ref _paternalName, value); }
        }

        string _currentGender;
        public string CurrentGender
        {
            get
            {
                return _currentGender;
            }
            set { SetProperty(ref _currentGender, value); }
        }

        List<string> _genders;
        public List<string> Genders
        {
            get
            {
                return _genders;
            }
            set { SetProperty(ref _genders, value); }
        }

        List<string> _nurceCategories;
        public List<string> NurceCategories
        {
            get
            {
                return _nurceCategories;
            }
            set { SetProperty(ref _nurceCategories, value); }
        }

        string _currentNurceCategory;
        public string CurrentNurceCategory
        {
            get
            {
                return _currentNurceCategory;
            }
            set { SetProperty(ref _currentNurceCategory, value); }
        }

        DateTime? _selectedDate;
        public DateTime? SelectedDate
        {
            get { return _selectedDate; }
            // Each date choice is copied into DisplayDate so the calendar opens at the chosen day.
            set
            {
                SetProperty(ref _selectedDate, value);
                DisplayDate = value;
            }
        }

        DateTime? _displayDate;
        public DateTime? DisplayDate
        {
            get { return _displayDate; }
            set
            {
                SetProperty(ref _displayDate, value);
            }
        }

        bool _showOpenCalendar;
        public bool ShowOpenCalendar
        {
            get { return _showOpenCalendar; }
            set { SetProperty(ref _showOpenCalendar, value); }
        }

        string _phone;
        public string Phone
        {
            get { return _phone; }
            set { SetProperty(ref _phone, value); }
        }

        string _email;
        public string Email
        {
            get { return _email; }
            set { SetProperty(ref _email, value); }
        }

        string _comment;
        public string Comment
        {
            get { return _comment; }
            set { SetProperty(ref _comment, value); }
        }

        UserCompanyDepartmentData _userCompanyDepartmentData = new UserCompanyDepartmentData();
        public UserCompanyDepartmentData UserCompanyDepartmentData
        {
            get { return _userCompanyDepartmentData; }
            set { SetProperty(ref _userCompanyDepartmentData, value); }
        }

        /// <summary>
        /// Reloads the departments for the newly chosen company under the current role;
        /// SelectedRole must be set by then, because its Role is read without a null check.
        /// </summary>
        async void UserCompanyChanged(object sender, CompanyEntity e)
        {
            await ServerCommandWrapperService.InternetServerCommandWrapperParallel(async () =>
            {
                await _userCompanyDepartmentsService.InitDepartmentsForCompany(UserCompanyDepartmentData, SelectedRole.Role);
            });
        }

        /// <summary>
        /// A department change reloads the selectable cities for the current role, which feeds
        /// SelectedResponsibleCity used in validation and saving.
        /// </summary>
        async void UserDepartmentChanged(object sender, DepartmentEntity e)
        {
            await ServerCommandWrapperService.InternetServerCommandWrapperParallel(async () =>{
               await _userCompanyDepartmentsService.InitCities(UserCompanyDepartmentData, SelectedRole.Role);
            });
        }

        LocationParameter _serviceZone;
        public LocationParameter ServiceZone
        {
            get
            {
                return _serviceZone;
            }
            set
            {
                SetProperty(ref _serviceZone, value);
            }
        }

        LocationParameter _address;
        public LocationParameter Address
        {
            get
            {
                return _address;
            }
            set
            {
                SetProperty(ref _address, value);
            }
        }

        /// <summary>
        /// Checks the cheap field comparisons first, then department selection, then the address
        /// list. Addresses count as equal when both lists hold the same descriptions in any order,
        /// so reordering alone does not trigger a save.
        /// </summary>
        bool NeedUpdate()
        {
            bool fieldsChanged = CheckFields();
            if (fieldsChanged) return true;

            if (!UserCompanyDepartmentData.DepartmentsEquals()) return true;

            var savedUserAddressesDescriptions = _savedUserAddresses?.Select(x => x.Description);
            var newUserAddressDescriptions = UserAddresses?.Select(x => x.Description);

            bool addressesAreEqual = savedUserAddressesDescriptions.UnorderedEqual(newUserAddressDescriptions);
            return !addressesAreEqual;
        }

        /// <summary>
        /// Without a loaded user or profile, as in create mode, the result is true when anything
        /// differs from a blank form. IsActive counts as blank only when true, and a preselected
        /// role already counts as entered data.
        /// </summary>
        bool CheckFields()
        {
            if (_user == null || _userProfile == null)
            {
                return !(string.IsNullOrWhiteSpace(Name) &&
                    string.IsNullOrWhiteSpace(Password) &&
                    string.IsNullOrWhiteSpace(PaternalName) &&
                    string.IsNullOrWhiteSpace(LastName) &&
                    string.IsNullOrWhiteSpace(Phone) &&
                    string.IsNullOrWhiteSpace(Email) &&
                    string.IsNullOrWhiteSpace(Comment) &&
                    string.IsNullOrWhiteSpace(CurrentGender) &&
                    string.IsNullOrWhiteSpace(CurrentNurceCategory) &&
                    string.IsNullOrWhiteSpace(Login) &&
                    UserCompanyDepartmentData.SelectedResponsibleCity == null &&
                    ServiceZone == null &&
                    SelectedRole?.Role == null &&
                    IsActiveData.IsActive &&
                    (SelectedDate == null || SelectedDate == DateTime.MinValue));
            }

            // Against loaded data, any entered password counts as a change, since the current
            // password is never loaded. Phones are compared in raw form, so "+1 (555) 010" against
            // a stored raw value of the same digits counts as unchanged. The service zone counts
            // only by its address text and only when one is set. The birthday is compared to day
            // precision.
            return
                LastName != _userProfile.LastName
                    || (!string.IsNullOrWhiteSpace(Password))
                    || Login != _user.Login
                    || (SelectedRole?.Role ?? RoleEnum.Default) != _user.Role
                    || PaternalName != _userProfile.PaternalName
                    || Name != _userProfile.Name
                    || Phone.RawPhoneNumber() != _userProfile.Phone.RawPhoneNumber()
                    || Email != _userProfile.Email
                    || Comment != _userProfile.Comment
                    || UserCompanyDepartmentData.SelectedResponsibleCity?.Id != _user.ResponsibleCityId
                    || (ServiceZone != null && ServiceZone.Address != _savedServiceZone?.Description)
                    || CurrentGender != GenderHelper.GetCurrentGenderString(_userProfile.Gender)
                    || CurrentNurceCategory != NurceCategoryHelper.GetCurrentNurceCategoryString(_user.NurceCategory)
                    || _user.IsActive != IsActiveData.IsActive
                    || !SelectedDate.DayPrecisionEquals(_userProfile?.Birthday);
        }

        /// <summary>
        /// Validation stops at the first failing check, shows that check's resource alert and
        /// returns false without calling the server; the order below is the order in which the user
        /// sees the errors.
        /// </summary>
        async Task<bool> SaveChanges()
        {
            var saveResult = false;
            if (string.IsNullOrWhiteSpace(Login))
            {
                await AsyncAlertFromResources("EmptyLoginErrorText");
                return false;
            }
            // A password is required only when creating; in update mode an empty password passes
            // this check.
            if (_operation == Operation.Create && string.IsNullOrWhiteSpace(Password))
            {
                await AsyncAlertFromResources("EmptyPasswordErrorText");
                return false;
            }
            // Password and confirmation must match whenever either one is filled, so a
            // confirmation typed alone also fails.
            if ((!string.IsNullOrWhiteSpace(Password) || !string.IsNullOrWhiteSpace(ConfirmPassword))
                && Password != ConfirmPassword)
            {
                await AsyncAlertFromResources("ConfirmPasswordErrorText");
                return false;
            }
            if (SelectedRole == null || SelectedRole.Role == RoleEnum.Default)
            {
                await AsyncAlertFromResources("ChooseRoleAlertText");
                return false;
            }
            if (string.IsNullOrWhiteSpace(LastName))
            {
                await AsyncAlertFromResources("EmptyLastNameErrorText");
                return false;
            }
            if (string.IsNullOrWhiteSpace(Name))
            {
                await AsyncAlertFromResources("EmptyNameErrorText");
                return false;
            }
            if (GenderHelper.GetCurrentGender(CurrentGender) == Gender.Unknown)
            {
                await AsyncAlertFromResources("ChooseGenderErrorText");
                return false;
            }
            if (!string.IsNullOrWhiteSpace(Email) && !Email.IsValidEmail())
            {
                await AsyncAlertFromResources("InvalidEmailText");
                return false;
            }
            if (UserCompanyDepartmentData.SelectedCompany == null)
            {
                await AsyncAlertFromResources("ChooseCompanyString");
                return false;
            }
            // Departments may be skipped only when the data object allows it; otherwise either a
            // single selected department or a non-empty multi-selection is required.
            if (!UserCompanyDepartmentData.CanAddWithoutDepartments &&
                UserCompanyDepartmentData.SelectedDepartment == null &&
                (UserCompanyDepartmentData.SelectedDepartments == null || UserCompanyDepartmentData.SelectedDepartments.Count == 0))
            {
                await AsyncAlertFromResources("ChooseDepartmentErrorText");
                return false;
            }
            // Mobile nurses additionally need a category, a service zone, at least one address
            // and, below, a responsible city.
            if (SelectedRole.Role == RoleEnum.MobileNurse)
            {
                if (NurceCategoryHelper.GetCurrentNurceCategory(CurrentNurceCategory) == NurceCategory.None)
                {
                    await AsyncAlertFromResources("ChooseNurceCategoryErrorText");
                    return false;
                }
                if (ServiceZone == null)
                {
                    await AsyncAlertFromResources("ChooseServiceZoneErrorText");
                    return false;
                }
                if (UserAddresses == null || UserAddresses.Count == 0)
                {
                    await AsyncAlertFromResources("AddAdressesErrorText");
                    return false;
                }
            }
            if (SelectedRole.Role == RoleEnum.MobileNurse && UserCompanyDepartmentData.SelectedResponsibleCity == null)
            {
                await AsyncAlertFromResources("ChooseResponsibleCityErrorText");
                return false;
            }

            // saveResult is captured by the lambda and becomes true only after the create or
            // update call reports success; any earlier return inside the wrapper leaves it false.
            saveResult = false;
            await ServerCommandWrapperService.ServerCommandWrapperWithBusy(async () =>
            {
                // The birthday is converted to UTC before sending, the phone is sent in raw form,
                // and the Password value is sent as entered, empty or not.
                var user = new User
                {
                    Id = _userId,
                    Login = Login,
                    Role = SelectedRole.Role,
                    LastLogin = LastLogin,
                    Password = Password,
                    CompanyId = UserCompanyDepartmentData.SelectedCompany.Id,
                    ResponsibleCityId = UserCompanyDepartmentData.SelectedResponsibleCity?.Id,
                    IsActive = IsActiveData.IsActive,
                    NurceCategory = NurceCategoryHelper.GetCurrentNurceCategory(CurrentNurceCategory),
                    Profile = new UserProfile
                    {
                        PaternalName = PaternalName,
                        LastName = LastName,
                        Name = Name,
                        Gender = GenderHelper.GetCurrentGender(CurrentGender),
                        Birthday = SelectedDate?.ToUniversalTime(),
                        Email = Email,
                        Phone = Phone.RawPhoneNumber(),
                        Comment = Comment
                    },
                    DepartmentIds = GetUserDepartmentIds()
                };
                if (ServiceZone != null)
                {
                    user.ServiceZone = new ServiceZone
                    {
                        Description = ServiceZone.Address,
                        Distance = ServiceZone.Zoom,
                        Lat = ServiceZone.Lat,
                        Lon = ServiceZone.Lon
                    };
                }
                if (UserAddresses != null && UserAddresses.Any())
                {
                    user.Addresses = UserAddresses.Select(x => x.ToUserAddress()).ToList();
                }

                // The operation chosen in Prepare picks CreateUser or UpdateUser; on failure the
                // response's Result text is shown as the alert and the method returns false.
                if (_operation == Operation.Create)
                {
                    var response = await _userOperationService.CreateUser(user);
                    if (!response.OperationSucceeded)
                    {
                        await AsyncAlertFromResources(response.Result, "");
                        return;
                    }
                }
                else
                {
                    var response = await _userOperationService.UpdateUser(user);
                    if (!response.OperationSucceeded)
                    {
                        await AsyncAlertFromResources(response.Result, "");
                        return;
                    }
                }
                saveResult = true;
            });
            return saveResult;
        }

        /// <summary>
        /// Returns ids from the multi-selection when multiple departments are allowed, otherwise a
        /// one-element list from the single selection, for example ["d1"] for department "d1", or
        /// null when nothing is selected.
        /// </summary>
        List<string> GetUserDepartmentIds()
        {
            if (UserCompanyDepartmentData.CanAddMultipleDepartments)
            {
                return UserCompanyDepartmentData.SelectedDepartments?.Select(x => x.Id).ToList();
            }
            else
            {
                return (UserCompanyDepartmentData.SelectedDepartment != null) ? new List<string> { UserCompanyDepartmentData.SelectedDepartment.Id } : null;
            }
        }

        MvxAsyncCommand<string> _insertCommand;
        public IMvxAsyncCommand<string> InsertCommand
        {
            get
            {
                // The command parameter is ignored; the platform service is resolved from the
                // MvvmCross container at run time, and the clipboard text is stored in raw phone
                // form only when the read succeeds.
                return _insertCommand ?? (_insertCommand = new MvxAsyncCommand<string>(async (item) =>
                {
                    var result = MvvmCross.Platform.Mvx.Resolve<IPlatformService>().TryGetTextFromClipboard();
                    if (result.OperationSucceeded)
                    {
                        Phone = result.Result.RawPhoneNumber();
                    }
                }));
            }
        }

        MvxAsyncCommand _chooseServiceZone;
        public IMvxAsyncCommand ChooseServiceZone
        {
            get
            {
                return _chooseServiceZone ?? (_chooseServiceZone = new MvxAsyncCommand(async () =>
                {
                    // The current zone is passed in so the picker opens at it; a cancelled
                    // navigation or an empty result leaves ServiceZone unchanged.
                    var model = await NavigationService.Navigate<ChooseServiceZoneViewModel, ViewModelParameter, ViewModelResult>(new ViewModelParameter(ServiceZone));
                    ViewModelResult result = model;
                    var serviceZone = result?.Deserialize<LocationParameter>();
                    if (serviceZone != null)
                    {
                        ServiceZone = serviceZone;
                    }
                }));
            }
        }

        MvxAsyncCommand _chooseAddress;
        public IMvxAsyncCommand ChooseAddress
        {
            get
            {
                return _chooseAddress ?? (_chooseAddress = new MvxAsyncCommand(async () =>
                {
                    // ChooseZoom is turned off on the existing address, or on a fresh
                    // LocationParameter when none is set, before it is passed to the point picker.
                    if(Address != null) Address.ChooseZoom = false;
                    var model = await NavigationService.Navigate<ChoosePointViewModel, ViewModelParameter, ViewModelResult>(new ViewModelParameter(Address ?? new LocationParameter { ChooseZoom = false }));
                    ViewModelResult result = model;
                    var address = result?.Deserialize<LocationParameter>();
                    // Only a returned location replaces Address; the address list changes only
                    // through AddUserAddressCommand.
                    if (address != null)
                    {
                        Address = address;
                    }
                }));
            }
        }

        MvxAsyncCommand _saveCommand;
        public IMvxAsyncCommand SaveCommand
        {
            get
            {
                return _saveCommand ?? (_saveCommand = new MvxAsyncCommand(async () =>
                {
                    // An update with no detected changes closes without contacting the server. A
                    // create always goes through validation and saving, and the screen closes only
                    // when SaveChanges returns true.
                    if (_operation == Operation.Update && !NeedUpdate())
                    {
                        await NavigationService.Close(this);
                        return;
                    }
                    var saveResult = await SaveChanges();
                    if (saveResult)
                    {
                        await NavigationService.Close(this);
                    }
                }));
            }
        }

        MvxCommand _closeCommand;
        public override ICommand CloseCommand
        {
            get
            {
                // The async lambda runs inside a synchronous MvxCommand, so the command returns
                // before CanClose finishes; closing happens only if CanClose allows it.
                return _closeCommand ?? (_closeCommand = new MvxCommand(async () =>
                {
                    if (!await CanClose()) return;
                    await NavigationService.Close(this);
                }));
            }
        }

        /// <summary>
        /// Returns true to let the screen close. Read-only screens and unchanged data close at
        /// once, and declining the save prompt discards the edits. Accepting it saves first, and a
        /// failed save returns false so the screen stays open with its data.
        /// </summary>
        public override async Task<bool> CanClose()
        {
            if (!CanEditView)
            {
                return true;
            }
            if(!NeedUpdate())
            {
                return true;
            }
            var alert = UserInteractionService.ConfirmAsync(GetText("DataChangedText"));
            bool alertResult = await alert;
            if (!alertResult)
            {
                return true;
            }
            bool saveResult = await SaveChanges();
            if (!saveResult)
            {
                return false;
            }
            return true;
        }

        MvxCommand _editSelectedDateCommand;
        public ICommand EditSelectedDateCommand
        {
            get
            {
                // Only toggles the calendar's open state; the chosen date arrives through
                // SelectedDate.
                return _editSelectedDateCommand ?? (_editSelectedDateCommand = new MvxCommand(async () =>
                {
                    ShowOpenCalendar = !ShowOpenCalendar;
                }));
            }
        }
    }
}
