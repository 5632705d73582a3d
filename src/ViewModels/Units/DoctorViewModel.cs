/*
 * Backs the screen for creating or editing a doctor. Prepare reads the operation, the id and an
 * optional typed name from the navigation parameter. Initialize loads regions and, for an update,
 * the stored doctor, its clinics and its city. Bound properties hold the form: choosing a region
 * loads its cities, and typing into the autocomplete text searches for clinics. The doctor's
 * clinic list changes through AddClinicCommand and through remove and edit messages. Saving
 * validates the form, sends a Doctor to the operation service and closes with the doctor id, while
 * closing offers to save unsaved changes.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using MvvmCross.Core.Navigation;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using welbeTra.Core.Common.Enums;
using welbeTra.Core.Common.Extensions;
using welbeTra.Core.Common.Helpers;
using welbeTra.Core.Common.Models;
using welbeTra.Core.Common.Models.Messages;
using welbeTra.Core.Common.Models.ViewModelParameters;
using welbeTra.Core.Handlers;
using welbeTra.Core.Helpers;
using welbeTra.Core.PlatformAbstractions;
using welbeTra.Core.ViewModels.Abstract;
using welbeTra.Core.Units.Cities.Collections;
using welbeTra.Core.Units.Cities.Comparers;
using welbeTra.Core.Units.Cities.Entities;
using welbeTra.Core.Units.Cities.Models;
using welbeTra.Core.Units.Cities.Services.Abstractions;
using welbeTra.Core.Units.Clinics.DbView;
using welbeTra.Core.Units.Clinics.Entities;
using welbeTra.Core.Units.Clinics.Models;
using welbeTra.Core.Units.Clinics.Services.Abstractions;
using welbeTra.Core.Units.Doctors.Collections;
using welbeTra.Core.Units.Doctors.Comparers;
using welbeTra.Core.Units.Doctors.Entities;
using welbeTra.Core.Units.Doctors.Models;
using welbeTra.Core.Units.Doctors.Services.Abstractions;
using welbeTra.Core.Units.Permissions.Abstractions;
using welbeTra.Core.Units.Permissions.Enums;
using welbeTra.Core.Units.Regions.Collections;
using welbeTra.Core.Units.Regions.Comparers;
using welbeTra.Core.Units.Regions.Entities;
using welbeTra.Core.Units.Regions.Models;
using welbeTra.Core.Units.Regions.Services.Abstractions;

#endregion

namespace welbeTra.Core.ViewModels.Units 
{
    public class DoctorViewModel : BaseViewModel 
    {
        private readonly IRegionCacheService _regionCacheService;
        private readonly ICityCacheService _cityCacheService;
        private readonly IDoctorCacheService _doctorCacheService;
        private readonly IDoctorOperationService _doctorOperationService;
        private readonly IClinicCacheService _clinicCacheService;
        private readonly IPermissionService _permissionService;

        /// <summary>
        /// Id of the doctor being edited. For Create, SaveChanges replaces it with a new GUID, and
        /// SaveCommand returns whatever value it holds.
        /// </summary>
        private string _doctorId;
        private Operation _operation;

        /// <summary>
        /// Stored doctor loaded by Initialize for an update and left null for Create. CheckFields
        /// uses that null to choose between its two comparison branches.
        /// </summary>
        private DoctorEntity _doctor;
        /// <summary>
        /// Clinics linked to the doctor at load time. This list stays unchanged as the baseline
        /// that NeedUpdate compares DoctorClinics against.
        /// </summary>
        private List<ClinicNameView> _clinics;

        private string _name;
        private string _lastName;
        private string _paternalName;
        private string _phone;

        private string _email;

        /// <summary>
        /// DisplayDate is where the calendar shows and SelectedDate is the chosen birthday. They
        /// can differ, because Create sets only DisplayDate.
        /// </summary>
        private DateTime? _displayDate;
        private DateTime? _selectedDate;
        private bool _showOpenCalendar;

        private string _currentGender;
        private List<string> _genders;

        private string _comment;

        private bool _hasRegion;
        private RegionCollection _regions;
        private RegionPOCO _selectedRegion;
        private CityCollection _cities;
        private CityPOCO _selectedCity;

        private string _autocompleteText;
        private MvxObservableCollection<ClinicNameView> _clinicsAutocomplete;
        private DoctorClinicCollection _doctorClinics;
        private ClinicNameView _selectedClinic;

        private IsActiveData _isActiveData = new IsActiveData ();

        private MvxAsyncCommand _addClinicCommand;
        private MvxAsyncCommand<string> _insertCommand;
        private MvxAsyncCommand _addNewClinicCommand;
        private MvxAsyncCommand _saveCommand;
        private MvxCommand _closeCommand;
        private MvxCommand _editSelectedDateCommand;

        public DoctorViewModel (IRegionCacheService regionCacheService, 
                                ICityCacheService cityCacheService, 
                                IDoctorCacheService doctorCacheService,
                                IDoctorOperationService doctorOperationService, 
                                IClinicCacheService clinicCacheService,
                                IPermissionService permissionService) 
        {
            _regionCacheService = regionCacheService;
            _cityCacheService = cityCacheService;
            _doctorCacheService = doctorCacheService;
            _doctorOperationService = doctorOperationService;
            _clinicCacheService = clinicCacheService;
            _permissionService = permissionService;
            
            
            // Both handlers find a clinic by id. The returned tokens are kept in Subscriptions,
            // because an MvvmCross messenger subscription lasts only while its token is
            // referenced.
            Subscriptions.Add(Messenger.Subscribe<RemoveClinicMessage>(msg => 
            {
                RemoveClinicFromDoctor(msg.ClinicId);
            }));

            // The handler is an async lambda, so the messenger does not wait for the clinic editor
            // to close.
            Subscriptions.Add(Messenger.Subscribe<EditClinicMessage>(async msg =>
            {
                await EditClinicFromDoctor(msg.ClinicId);
            }));
        }

        protected override void RefreshLocale() 
        {
            // The title is re-read from the localized resources each time the locale refreshes.
            Title = GetText ("DoctorTitle");
            base.RefreshLocale ();
        }

        public override void Prepare (ViewModelParameter parameter) 
        {
            base.Prepare (parameter);

            
            // The permission is read once per Prepare. When it is false, CanClose skips the
            // unsaved-changes check entirely.
            CanEditView = _permissionService.CanEditData(DataItem.Doctors);
            var parsedParameters = parameter.Deserialize<EditDoctorPatientOperationParameter> ();
            
            _operation = parsedParameters.Operation;
            _doctorId = parsedParameters.Id;
            
            // For Create, FilledData may carry a typed full name split on single spaces. The first
            // word becomes LastName, the second Name and the third PaternalName, each passed
            // through GetFirstUpperCase, and further words are dropped. For example, three words
            // fill all three fields, while one word fills only LastName. Two spaces in a row
            // produce an empty word that takes up a position.
            if (_operation == Operation.Create)
            {
                //get data from passed string
                var fullNameData = parsedParameters.FilledData?.Split(new []{' '});
                // The return only skips the name filling, because the operation and the id are
                // already stored.
                if(fullNameData == null || !fullNameData.Any()) return;

                
                for (var i = 0; i < fullNameData.Length; i++)
                {
                    
                    if (i == 0) LastName = fullNameData[i].GetFirstUpperCase();
                    if (i == 1) Name = fullNameData[i].GetFirstUpperCase();
                    if (i == 2) PaternalName = fullNameData[i].GetFirstUpperCase();
                   
                }
                
            }
        }

        public override async Task Initialize () 
        {
            //Init regions
            var regions = await _regionCacheService.GetRegions ();
            // Regions are loaded first because the update branch below looks up the doctor's
            // region in Regions.
            Regions = new RegionCollection (regions, RegionComparer.Instance);
            Genders = GenderHelper.GetGenders ();


            if (_operation == Operation.Create) 
            {
                // For a new doctor only the calendar position is set. SelectedDate stays null, so
                // CheckFields counts no birthday until one is picked.
                DisplayDate = DateTime.Today;
            }
            else
            {
                _doctor = await _doctorCacheService.GetDoctor (_doctorId);
                
                LastName = _doctor.LastName;
                PaternalName = _doctor.PaternalName;
                Name = _doctor.Name;
                // The phone is normalized with RawPhoneNumber, and CheckFields normalizes both
                // sides the same way, so reformatting alone is not a change.
                Phone = _doctor.Phone.RawPhoneNumber();
                Email = _doctor.Email;
                Comment = _doctor.Comment;
                CurrentGender = _doctor.Gender.GetCurrentGenderString();
                SelectedDate = _doctor.Birthday;
                DisplayDate = SelectedDate;
                IsActiveData.SetIsActive (_doctor.IsActive);

                // This list becomes the NeedUpdate baseline, and the bound DoctorClinics
                // collection is built from it.
                _clinics = await _clinicCacheService.GetClinicsForDoctor(_doctorId);
                DoctorClinics = new DoctorClinicCollection(_clinics, DoctorClinicComparer.Instance);
                
                if (!string.IsNullOrEmpty (_doctor.CityId)) 
                {
                    var departmentCity = await _cityCacheService.GetCity (_doctor.CityId);
                    if (departmentCity != null) 
                    {
                        // The region is written to the field with a manual notification instead of
                        // through SelectedRegion. That setter would clear SelectedCity and start a
                        // city load that is not awaited. Awaiting InitCities here fills Cities
                        // before the next line matches the doctor's city. If the city's region is
                        // not in Regions, the field becomes null, InitCities does nothing and
                        // SelectedCity stays null.
                        _selectedRegion = Regions?.FirstOrDefault (x => x.Id == departmentCity.RegionId);
                        RaisePropertyChanged ("SelectedRegion");
                        await InitCities ();
                        SelectedCity = Cities?.FirstOrDefault (x => x.Id == _doctor.CityId);
                    }
                }
            }
        }

        public string Name 
        {
            get { return _name; }
            set { SetProperty (ref _name, value, nameof(Name)); }
        }

        public string LastName 
        {
            get { return _lastName; }
            set { SetProperty (ref _lastName, value, nameof(LastName)); }
        }

        public string PaternalName 
        {
            get { return _paternalName; }
            set { SetProperty (ref _paternalName, value, nameof(PaternalName)); }
        }

        public string Phone 
        {
            get { return _phone; }
            set { SetProperty (ref _phone, value, nameof(Phone)); }
        }

        public string Email 
        {
            get { return _email; }
            set { SetProperty (ref _email, value, nameof(Email)); }
        }

        public DateTime? DisplayDate
        {
            get { return _displayDate; }
            set { SetProperty (ref _displayDate, value, nameof(DisplayDate)); }
        }

        public DateTime? SelectedDate
        {
            get { return _selectedDate; }
            set
            {
                // Every set moves DisplayDate to the value. The calendar is hidden only when the
                // date actually changes, so choosing the same date again leaves it open.
                DisplayDate = value;
                if (SetProperty (ref _selectedDate, value, nameof(SelectedDate)))
                    ShowOpenCalendar = false;
            }
        }

        public bool ShowOpenCalendar 
        {
            get { return _showOpenCalendar; }
            set { SetProperty (ref _showOpenCalendar, value, nameof(ShowOpenCalendar)); }
        }

        public string CurrentGender 
        {
            get { return _currentGender; }
            set { SetProperty (ref _currentGender, value, nameof(CurrentGender)); }
        }

        public List<string> Genders 
        {
            get { return _genders; }
            set { SetProperty (ref _genders, value, nameof(Genders)); }
        }

        public string Comment 
        {
            get { return _comment; }
            set { SetProperty (ref _comment, value, nameof(Comment)); }
        }

        public bool HasRegion 
        {
            get { return _hasRegion; }
            set { SetProperty (ref _hasRegion, value, nameof(HasRegion)); }
        }

        public RegionCollection Regions 
        {
            get { return _regions; }
            set { SetProperty (ref _regions, value, nameof(Regions)); }
        }

        public RegionPOCO SelectedRegion 
        {
            get { return _selectedRegion; }
            set 
            {
                // SelectedCity is cleared only on a real region change. InitCities runs on every
                // set, including a repeat of the same region. It is not awaited, so Cities updates
                // later. A null region leaves the previous Cities and HasRegion as they were.
                if (SetProperty (ref _selectedRegion, value, nameof(SelectedRegion)))
                    SelectedCity = null;
                InitCities ();
            }
        }

        public CityCollection Cities 
        {
            get { return _cities; }
            set { SetProperty (ref _cities, value, nameof(Cities)); }
        }

        public CityPOCO SelectedCity 
        {
            get { return _selectedCity; }
            set { SetProperty (ref _selectedCity, value, nameof(SelectedCity)); }
        }

        public string AutocompleteText
        {
            get { return _autocompleteText; }
            set
            {
                SetProperty(ref _autocompleteText, value, nameof(AutocompleteText));
                // The search is skipped when the text equals the selected clinic's ToString(),
                // which happens when the text was filled from a chosen suggestion. Any other text
                // goes to InitClinics.
                if (SelectedClinic != null && value == SelectedClinic.ToString()) return;
                InitClinics(value);
            }
        }

        public IsActiveData IsActiveData 
        {
            get { return _isActiveData; }
            set { SetProperty (ref _isActiveData, value, nameof(IsActiveData)); }
        }

        public MvxObservableCollection<ClinicNameView> ClinicsAutocomplete 
        {
            get { return _clinicsAutocomplete; }
            set { SetProperty (ref _clinicsAutocomplete, value, nameof(ClinicsAutocomplete)); }
        }

        public DoctorClinicCollection DoctorClinics 
        {
            get { return _doctorClinics; }
            set { SetProperty (ref _doctorClinics, value, nameof(DoctorClinics)); }
        }

        public ClinicNameView SelectedClinic 
        {
            get { return _selectedClinic; }
            set 
            {
                
                // A null is ignored while the current selection's text still matches
                // AutocompleteText. This way, a control that clears its selection without changing
                // the text does not drop the chosen clinic. Once the text is edited, null is
                // accepted again.
                if (SelectedClinic != null 
                    && SelectedClinic.ToString() == AutocompleteText
                    && value == null)
                    return;
                
                SetProperty (ref _selectedClinic, value, nameof(SelectedClinic));
            }
        }

        private async Task InitCities ()
        {
            // Cities are loaded only for a region with a non-empty id. HasRegion becomes true
            // after the first load and is never set back to false in this class.
            if (!string.IsNullOrEmpty (SelectedRegion?.Id)) 
            {
                await ServerCommandWrapperService.ServerCommandWrapperParallel (async () => 
                {
                    var cities = await _cityCacheService.GetCitiesForRegion (SelectedRegion.Id);
                    Cities = new CityCollection (cities, CityComparer.Instance);
                    HasRegion = true;
                });
            }
        }

        private void RemoveClinicFromDoctor(string clinicId)
        {
            // Removal matches by Id, and an id that is not in DoctorClinics is ignored.
            var clinic = DoctorClinics.FirstOrDefault (x => x.Id == clinicId);
            if (clinic == null) return;

            DoctorClinics.Remove (clinic);
        }

        private async Task EditClinicFromDoctor(string clinicId)
        {
            // Opens the clinic editor in Update mode, but only for a clinic already in the list.
            // If the editor returns a ClinicEntity, a new name and id view built from it goes to
            // HandleRange, the same call AddClinicCommand uses to add. A null result changes
            // nothing.
            var clinic = DoctorClinics.FirstOrDefault(x => x.Id == clinicId);
            if (clinic != null)
            {
                //Navigate to edit unit screen
                var vmResult = await NavigationService.Navigate<ClinicViewModel, ViewModelParameter, ViewModelResult>(
                    new ViewModelParameter(new ViewModelOperationParameter() { Operation = Operation.Update, Id = clinicId }));
                var editedUnit = vmResult?.Deserialize<ClinicEntity>();
                if (editedUnit != null)
                {
                    DoctorClinics.HandleRange(new[]
                    {
                        new ClinicNameView()
                        {
                            Name = editedUnit.Name, Id = editedUnit.Id
                        }
                    });
                }
            }
        }
        
        /// <summary>
        /// Runs as async void from the AutocompleteText setter, so the setter returns before
        /// results arrive. Empty text clears the suggestions. One or two characters return early
        /// and keep the previous suggestions. Three or more characters start a search whose rows
        /// replace ClinicsAutocomplete.
        /// </summary>
        private async void InitClinics(string query)
        {
            if (string.IsNullOrEmpty(query))
            {
                ClinicsAutocomplete = null;
                return;
            }
            if(query.Length<3) return;
            
            await ServerCommandWrapperService.ServerCommandWrapperParallel(async () =>
            {
                var autocompleteRows = await _clinicCacheService.SearchClinicsForAutocomplete(query);
                ClinicsAutocomplete = new MvxObservableCollection<ClinicNameView>(autocompleteRows);
            });
        }
    

    
        public IMvxAsyncCommand AddClinicCommand
        {
            get
            {
                return _addClinicCommand ?? (_addClinicCommand = new MvxAsyncCommand(async () =>
                {
                    
                    // A clinic must be selected, and its Id must not already be in DoctorClinics;
                    // only then is it added.
                    if(SelectedClinic == null)
                    {
                        await AsyncAlertFromResources("ChooseClinicErrorText");
                        return;
                    }

                    var alreadyContainsId = DoctorClinics?.FirstOrDefault(x => x.Id == SelectedClinic.Id);
                    if (alreadyContainsId != null)
                    {
                        await AsyncAlertFromResources("CurrentClinicIsAlreadyAddedErrorText");
                        return;
                    }

                    // DoctorClinics stays null for a new doctor until the first clinic is added.
                    // The collection is then created with the same comparer that Initialize uses.
                    if (DoctorClinics == null)
                    {
                        DoctorClinics = new DoctorClinicCollection (new List<ClinicNameView>{SelectedClinic}, DoctorClinicComparer.Instance);
                    }
                    else
                    {
                        DoctorClinics.HandleRange (new List<ClinicNameView> {SelectedClinic});
                    }
                }));
            }
        }

        public IMvxAsyncCommand<string> InsertCommand
        {
            get
            {
                return _insertCommand ?? (_insertCommand = new MvxAsyncCommand<string>(async item =>
                {

                    // The command parameter is not used, and the phone always comes from the
                    // clipboard. The text is normalized with RawPhoneNumber, and a failed read
                    // leaves Phone unchanged.
                    var clipboardResult = Mvx.Resolve<IPlatformService>().TryGetTextFromClipboard();
                    if(!clipboardResult.OperationSucceeded) return;
                    Phone = clipboardResult.Result.RawPhoneNumber();
                }));
            }
        }
        
        public IMvxAsyncCommand AddNewClinicCommand
        {
            get
            {
                return _addNewClinicCommand ?? (_addNewClinicCommand = new MvxAsyncCommand(async () =>
                {
                    //Navigate to edit clinic screen
                    var vmResult = await NavigationService.Navigate<ClinicViewModel, ViewModelParameter, ViewModelResult>(
                        new ViewModelParameter(new ViewModelOperationParameter() { Operation = Operation.Create }));
                    var createdClinic = vmResult?.Deserialize<ClinicEntity>();
                    if (createdClinic != null)
                    {
                        ClinicsAutocomplete = new MvxObservableCollection<ClinicNameView>()
                        {
                            new ClinicNameView()
                            {
                                Name = createdClinic.Name, Id = createdClinic.Id
                            }
                        };
                        SelectedClinic = ClinicsAutocomplete.FirstOrDefault();
                    }
                }));
            }
        }

        public IMvxAsyncCommand SaveCommand 
        {
            get 
            {
                return _saveCommand ?? (_saveCommand = new MvxAsyncCommand (async () => 
                {
                    // An update with no edits closes without a result. Create always goes through
                    // SaveChanges, so an untouched new form shows validation alerts instead of
                    // closing.
                    if (_operation == Operation.Update && !NeedUpdate ())
                    {
                        await NavigationService.Close (this);
                        return;
                    }

                    var saveResult = await SaveChanges ();
                    if (!saveResult) return;

                    // On success the screen returns _doctorId. For Create this is the GUID
                    // generated in SaveChanges.
                    await NavigationService.Close<ViewModelResult> (this, new ViewModelResult (_doctorId));
                }));

            }
        }


        public override ICommand CloseCommand 
        {
            get 
            {
                return _closeCommand ?? (_closeCommand = new MvxCommand (async () => 
                {
                    // CanClose may show a confirmation and then save, so closing waits for it. A
                    // false answer keeps the screen open.
                    if(!await CanClose()) return;
                    await NavigationService.Close (this);
                }));
            }
        }

        public ICommand EditSelectedDateCommand 
        {
            get 
            {
                return _editSelectedDateCommand ?? (_editSelectedDateCommand = new MvxCommand (async () => 
                {
                    // Toggles the calendar. The SelectedDate setter hides it again once a
                    // different date is chosen.
                    ShowOpenCalendar = !ShowOpenCalendar;
                }));
            }
        }

        public override async Task<bool> CanClose () 
        {
            // Returns true to allow closing. A read-only view or an unchanged form closes at once.
            // When there are changes the user is asked: declining closes without saving. Accepting
            // closes only if SaveChanges succeeds, so a failed validation or save keeps the screen
            // open.
            if (!CanEditView) return true;
            
            if (!NeedUpdate ()) return true;
            
            var isDataChanged = await UserInteractionService.ConfirmAsync (GetText ("DataChangedText"));
            if (!isDataChanged) return true;

            var saveResult = await SaveChanges();
            if (saveResult) return true;
            return false;
        }

        private bool NeedUpdate ()
        {
            // Field changes are checked first. Only when the fields match are the linked clinic
            // ids at load time and now compared with UnorderedEqual.
            var fieldsChanged = CheckFields();
            if (fieldsChanged) return true;

            var oldClinics =_clinics?.Select (x => x.Id);
            var newClinics = DoctorClinics?.Select (x => x.Id);
            
            var hasChanges = !oldClinics.UnorderedEqual (newClinics);
            return hasChanges;
        }

        private bool CheckFields ()
        {
            // With no loaded doctor (Create), anything entered counts as a change. That means a
            // non-blank text field, a chosen gender, region or city, a cleared active flag, or a
            // birthday other than null and default(DateTime). With a loaded doctor each field is
            // compared with its stored value. The phone goes through RawPhoneNumber on both sides
            // and the birthday through DayPrecisionEquals. The region is not compared on its own,
            // only the city id.
            return _doctor == null 
                ? !string.IsNullOrWhiteSpace (Name) ||
                  !string.IsNullOrWhiteSpace (PaternalName) ||
                  !string.IsNullOrWhiteSpace (LastName) ||
                  !string.IsNullOrWhiteSpace (Phone) ||
                  !string.IsNullOrWhiteSpace (Email) ||
                  !string.IsNullOrWhiteSpace (Comment) ||
                  !string.IsNullOrWhiteSpace (CurrentGender) ||
                  SelectedRegion != null ||
                  SelectedCity != null || 
                  IsActiveData.IsActive == false ||
                  (SelectedDate != null && SelectedDate != default(DateTime))
                : LastName != _doctor.LastName ||
                  PaternalName != _doctor.PaternalName ||
                  Name != _doctor.Name ||
                  Phone.RawPhoneNumber() != _doctor.Phone.RawPhoneNumber() ||
                  Email != _doctor.Email ||
                  Comment != _doctor.Comment ||
                  CurrentGender != _doctor.Gender.GetCurrentGenderString() ||
                  _doctor.CityId != (SelectedCity?.Id) ||
                  _doctor.IsActive != IsActiveData.IsActive ||
                  !SelectedDate.DayPrecisionEquals (_doctor.Birthday);
        }

        private async Task<bool> SaveChanges ()
        {
            // Validation stops at the first failure with one alert. The order is last name, name,
            // region, city, then the birthday if one is set. Phone, email and gender are not
            // checked here.
            var result = false;

            if (string.IsNullOrWhiteSpace (LastName))
            {
                await AsyncAlertFromResources ("EmptyLastNameErrorText");
                return false;
            }

            if (string.IsNullOrWhiteSpace (Name))
            {
                await AsyncAlertFromResources ("EmptyNameErrorText");
                return false;
            }

            if (SelectedRegion == null)
            {
                await AsyncAlertFromResources ("RegionNotSelectedText");
                return false;
            }

            if (SelectedCity == null)
            {
                await AsyncAlertFromResources ("CityNotSelectedText");
                return false;
            }
            
            if (SelectedDate.HasValue && !SelectedDate.IsValidBirthday())
            {
                await AsyncAlertFromResources("InvalidBirthdayDateErrorText");
                return false;
            }

            await ServerCommandWrapperService.ServerCommandWrapperWithBusy (async () =>
            {
                // Birthday is converted with ToLocalTime. ClinicIds is null when no clinic
                // collection exists.
                var doctor = new Doctor ()
                {
                    Id = _doctorId,
                    PaternalName = PaternalName,
                    LastName = LastName,
                    Name = Name,
                    Gender = GenderHelper.GetCurrentGender(CurrentGender),
                    Birthday = SelectedDate?.ToLocalTime(),
                    Email = Email,
                    Phone = Phone.RawPhoneNumber(),
                    Comment = Comment,
                    CityId = SelectedCity?.Id,
                    IsActive = IsActiveData.IsActive,
                    ClinicIds = (DoctorClinics?.Select(x => x.Id))?.ToList()
                };
                // A new GUID is generated on every Create save attempt and written to _doctorId
                // before the call. A failed save followed by a retry therefore sends a different
                // id.
                if (_operation == Operation.Create) 
                {
                    _doctorId = Guid.NewGuid ().ToString ();
                    doctor.Id = _doctorId;
                }

                var operationResult = await _doctorOperationService.SaveDoctor (doctor);
                // On failure the alert shows operationResult.Result and result stays false, so
                // callers keep the screen open.
                if (!operationResult.OperationSucceeded)
                {
                    await AsyncAlertFromResources (operationResult.Result, "");
                    return;
                }

                result = true;
            });

            // result is set only at the end of the wrapped lambda, after a successful save, so
            // anything that stops the lambda earlier returns false.
            return result;
        }
    }
}
