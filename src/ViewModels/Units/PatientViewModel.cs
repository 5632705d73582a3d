/*
 * Backs a screen for creating or editing a patient record: the name fields, gender, birthday,
 * phone, email, comment and links to related patients. Prepare reads the navigation parameter to
 * pick Create or Update mode and the patient id, and Initialize then loads the stored patient,
 * addresses and relationships in Update mode. The loaded entity and relationship list serve as the
 * baseline that CheckFields and NeedUpdate compare against when deciding whether there is anything
 * to save. SaveCommand and CanClose both go through SaveChanges, which validates the fields,
 * builds a Patient and hands it to the operation service.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using welbeTra.Core.Common.Database.DbView;
using welbeTra.Core.Common.Enums;
using welbeTra.Core.Common.Extensions;
using welbeTra.Core.Common.Helpers;
using welbeTra.Core.Common.Models;
using welbeTra.Core.Common.Models.Messages;
using welbeTra.Core.Units.Patients.Models;
using welbeTra.Core.Common.Models.ViewModelParameters;
using welbeTra.Core.Helpers;
using welbeTra.Core.PlatformAbstractions;
using welbeTra.Core.ViewModels.Abstract;
using Newtonsoft.Json;
using System.Linq;
using System.Threading.Tasks;
using welbeTra.Core.Units.Addresses.DbViews;
using welbeTra.Core.Units.Addresses.Services.Abstractions;
using welbeTra.Core.Units.Patients.DBViews;
using welbeTra.Core.Units.Patients.Entities;
using welbeTra.Core.Units.Patients.Helpers;
using welbeTra.Core.Units.Patients.Services.Abstractions;
using welbeTra.Core.Units.Permissions.Abstractions;
using welbeTra.Core.Units.Permissions.Enums;

namespace welbeTra.Core.ViewModels.Units
{
    public class PatientViewModel : BaseViewModel
    {
        private readonly IPatientCacheService _patientCacheService;
        private readonly IPatientOperationService _patientOperationService;
        private List<AddressView> _addressItemsSource = new List<AddressView>();
        private readonly IPermissionService _permissionService;
        private readonly IAddressCacheService _addressCacheService;

        /// <summary>
        /// Id received from the navigation parameter; SaveChanges replaces it with a new Guid in
        /// Create mode.
        /// </summary>
        private string _patientId;
        private Operation _operation;
        /// <summary>
        /// Stays null in Create mode, and CheckFields uses that null to choose its create-mode
        /// rules.
        /// </summary>
        private PatientEntity _patient;
        /// <summary>
        /// Relationships as loaded in Initialize, kept unchanged as the baseline whose ids are
        /// compared with RelatedPatients to detect added or removed links.
        /// </summary>
        private List<PatientView> _relatedPatientViews;
        private DateTime? _displayDate;
        private DateTime? _selectedDate;
        private bool _showOpenCalendar;
        private string _currentGender;
        private List<string> _genders;
        private string _lastName;
        private string _name;
        private string _paternalName;
        private string _phone;
        private string _email;
        private string _comment;
        private MvxObservableCollection<PatientRelationshipPOCO> _relatedPatients;
        private PatientRelationships _selectedRelationships;
        private List<PatientRelationships> _patientRelationships;
        private string _autocompleteText;
        private MvxObservableCollection<PatientFioView> _patientsAutocomplete;
        private PatientFioView _selectedPatient;

        private MvxAsyncCommand _addRelationshipCommand;
        private MvxAsyncCommand<string> _insertCommand;
        private MvxAsyncCommand _saveCommand;
        private MvxCommand _closeCommand;
        private MvxCommand _editSelectedDateCommand;

        public PatientViewModel(IPatientCacheService patientCacheService, IPatientOperationService patientOperationService,
            IPermissionService permissionService, IAddressCacheService addressCacheService)
        {
            _patientCacheService = patientCacheService;
            _patientOperationService = patientOperationService;
            _permissionService = permissionService;
            _addressCacheService = addressCacheService;
            // Lets other view models remove a relationship row by sending a
            // DeleteRelationshipMessage; the token goes into Subscriptions.
            Subscriptions.Add(Messenger.Subscribe<DeleteRelationshipMessage>(msg => { DeleteRelationship(msg.PatientId); }));
        }

        protected override void RefreshLocale()
        {
            Title = GetText("PatientTitle");
            base.RefreshLocale();
        }

        public override void Prepare(ViewModelParameter parameter)
        {
            base.Prepare(parameter);
            // Set before the Create branch can return early, so the edit permission is known in
            // both modes.
            CanEditView = _permissionService.CanEditData(DataItem.Patients);
            var p = parameter.Deserialize<EditDoctorPatientOperationParameter>();
            _operation = p.Operation;
            _patientId = p.Id;
            if (_operation == Operation.Create)
            {
                // In Create mode the prefilled text is split on spaces; the first three words
                // become last name, name and paternal name in that order, and later words are
                // ignored.
                var filledData = p.FilledData?.Split(' ');
                if (filledData == null || !filledData.Any())
                    return;
                for (var i = 0; i < filledData.Length; i++)
                {
                    // For example, a prefilled text of two words fills LastName and Name from them
                    // after GetFirstUpperCase, and PaternalName stays unset.
                    if (i == 0) LastName = filledData[i].GetFirstUpperCase();
                    if (i == 1) Name = filledData[i].GetFirstUpperCase();
                    if (i == 2) PaternalName = filledData[i].GetFirstUpperCase();
                }
            }
        }

        public override async Task Initialize()
        {
            Genders = GenderHelper.GetGenders();
            PatientRelationships = PatientRelationshipsHelper.PatientRelationships;
            if (_operation == Operation.Create)
            {
                // Only the calendar's display date is set here; SelectedDate stays null, so
                // SaveChanges will ask for a birthday until one is picked.
                DisplayDate = DateTime.Today;
            }
            else
            {
                _patient = await _patientCacheService.GetPatient(_patientId);
                LastName = _patient.LastName;
                Name = _patient.Name;
                PaternalName = _patient.PaternalName;
                Phone = _patient.Phone.RawPhoneNumber();
                Email = _patient.Email;
                Comment = _patient.Comment;
                CurrentGender = GenderHelper.GetCurrentGenderString(_patient.Gender);
                SelectedDate = _patient.Birthday;
                // The SelectedDate setter already assigns DisplayDate, so this line sets it to the
                // same value again.
                DisplayDate = SelectedDate;
                var addressItems = await _addressCacheService.GetPatientAddressViews(_patientId);
                AddressItemsSource = new List<AddressView>(addressItems);
                // Stored separately from RelatedPatients so later edits to the observable
                // collection leave the baseline untouched.
                _relatedPatientViews = await _patientCacheService.GetPatientRelationships(_patientId);
                RelatedPatients = new MvxObservableCollection<PatientRelationshipPOCO>(_relatedPatientViews
                    .Select(x => new PatientRelationshipPOCO(x)));
            }
        }

        public DateTime? DisplayDate
        {
            get => _displayDate;
            set => SetProperty(ref _displayDate, value);
        }

        public DateTime? SelectedDate
        {
            get => _selectedDate;
            // Every change of the chosen birthday also moves the calendar's displayed date to it.
            set
            {
                SetProperty(ref _selectedDate, value);
                DisplayDate = value;
            }
        }

        public List<AddressView> AddressItemsSource
        {
            get => _addressItemsSource;
            set => SetProperty(ref _addressItemsSource, value);
        }

        public bool ShowOpenCalendar
        {
            get => _showOpenCalendar;
            set => SetProperty(ref _showOpenCalendar, value);
        }

        public string CurrentGender
        {
            get => _currentGender;
            set => SetProperty(ref _currentGender, value);
        }

        public List<string> Genders
        {
            get => _genders;
            set => SetProperty(ref _genders, value);
        }

        public string LastName
        {
            get => _lastName;
            set => SetProperty(ref _lastName, value);
        }

        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }

        public string PaternalName
        {
            get => _paternalName;
            set => SetProperty(ref _paternalName, value);
        }

        public string Phone
        {
            get => _phone;
            set => SetProperty(ref _phone, value);
        }

        public string Email
        {
            get => _email;
            set => SetProperty(ref _email, value);
        }

        public string Comment
        {
            get => _comment;
            set => SetProperty(ref _comment, value);
        }

        public MvxObservableCollection<PatientRelationshipPOCO> RelatedPatients
        {
            get => _relatedPatients;
            set => SetProperty(ref _relatedPatients, value);
        }

        public PatientRelationships SelectedRelationships
        {
            get => _selectedRelationships;
            set => SetProperty(ref _selectedRelationships, value);
        }

        public List<PatientRelationships> PatientRelationships
        {
            get => _patientRelationships;
            set => SetProperty(ref _patientRelationships, value);
        }

        public string AutocompleteText
        {
            get => _autocompleteText;
            // The new text is always stored, but it only triggers a search when it differs from
            // the text of the patient already picked.
            set
            {
                SetProperty(ref _autocompleteText, value);
                // Picking a suggestion puts that patient's ToString() into the box; this check
                // stops that text from starting another search.
                if (SelectedPatient != null && value == SelectedPatient.ToString()) return;
                InitPatients(value);
            }
        }

        public MvxObservableCollection<PatientFioView> PatientsAutocomplete
        {
            get => _patientsAutocomplete;
            set => SetProperty(ref _patientsAutocomplete, value);
        }

        public PatientFioView SelectedPatient
        {
            get => _selectedPatient;
            // A reset to null is ignored while the box still shows the selected patient's text, so
            // the pick survives a null the control sends after choosing.
            set
            {
                if (SelectedPatient != null && SelectedPatient.ToString() == AutocompleteText && value == null)
                    return;
                SetProperty(ref _selectedPatient, value);
            }
        }

        public IMvxAsyncCommand AddRelationshipCommand
        {
            get
            {
                // Checks run in this order, and the first one that fails shows its alert: a
                // relationship type must be chosen, then a patient, and that patient must not
                // already be in the list.
                return _addRelationshipCommand ?? (_addRelationshipCommand = new MvxAsyncCommand(async () =>
                {
                    if (SelectedRelationships == null)
                    {
                        await AsyncAlertFromResources("ChooseRelationshipsErrorText");
                    }
                    else if (SelectedPatient == null)
                    {
                        await AsyncAlertFromResources("ChoosePatientErrorText");
                    }
                    else if (RelatedPatients?.FirstOrDefault(x => x.Id == SelectedPatient?.Id || x.RelatedPatientId == SelectedPatient.Id) != null)
                    {
                        await AsyncAlertFromResources("PatientIsAlreadyAddedErrorText");
                    }
                    else
                    {
                        // The selected patient's id is used as both Id and RelatedPatientId;
                        // MainPatientId is the current _patientId, which in Create mode still
                        // holds the id from the parameter.
                        var newRelationshipPoco = new PatientRelationshipPOCO(new PatientView
                        {
                            Name = SelectedPatient.Name,
                            Id = SelectedPatient.Id,
                            Type = SelectedRelationships.Type,
                            PaternalName = SelectedPatient.PaternalName,
                            LastName = SelectedPatient.LastName,
                            Gender = SelectedPatient.Gender,
                            RelatedPatientId = SelectedPatient.Id,
                            MainPatientId = _patientId
                        });
                        // RelatedPatients is only created in Update mode by Initialize, so in
                        // Create mode the first added link creates the collection.
                        if (RelatedPatients == null)
                        {
                            RelatedPatients = new MvxObservableCollection<PatientRelationshipPOCO>(new[]
                                {newRelationshipPoco});
                        }
                        else
                        {
                            RelatedPatients.Add(newRelationshipPoco);
                        }
                    }
                }));
            }
        }


        public IMvxAsyncCommand<string> InsertCommand
        {
            get
            {
                // The string argument is ignored; the phone is taken from the clipboard through
                // the platform service resolved when the command runs.
                return _insertCommand ?? (_insertCommand = new MvxAsyncCommand<string>(async item =>
                {
                    var result = Mvx.Resolve<IPlatformService>().TryGetTextFromClipboard();
                    // If the clipboard read fails, Phone keeps its previous value.
                    if (result.OperationSucceeded)
                        Phone = result.Result.RawPhoneNumber();
                }));
            }
        }

        public IMvxAsyncCommand SaveCommand
        {
            get
            {
                return _saveCommand ?? (_saveCommand = new MvxAsyncCommand(async () =>
                {
                    // An Update with nothing changed closes without a result. Create mode always
                    // goes to SaveChanges, even with all fields empty, so validation alerts
                    // appear.
                    if (_operation == Operation.Update && !NeedUpdate())
                    {
                        await NavigationService.Close(this);
                    }
                    else
                    {
                        var saveResult = await SaveChanges();
                        if (saveResult)
                        {
                            // On success the result carries _patientId, which in Create mode is
                            // the Guid assigned during the save. On failure the screen stays open,
                            // because SaveChanges has already shown the alert.
                            await NavigationService.Close(this, new ViewModelResult(_patientId));
                        }
                    }
                }));
            }
        }

        public override ICommand CloseCommand
        {
            get
            {
                // CanClose decides between closing directly, prompting, and saving first.
                return _closeCommand ?? (_closeCommand = new MvxCommand(async () =>
                {
                    if (await CanClose())
                    {
                        await NavigationService.Close(this);
                    }
                }));
            }
        }

        public ICommand EditSelectedDateCommand
        {
            get
            {
                return _editSelectedDateCommand ?? (_editSelectedDateCommand = new MvxCommand(() =>
                {
                    ShowOpenCalendar = !ShowOpenCalendar;
                }));
            }
        }

        public override async Task<bool> CanClose()
        {
            // A read-only view has nothing to save, so it closes without comparing fields.
            if (!CanEditView)
                return true;

            if (!NeedUpdate())
                return true;

            // If the user declines to save the changes, the view closes and the changes are
            // discarded.
            var dataChanged = await UserInteractionService.ConfirmAsync(GetText("DataChangedText"));
            if (!dataChanged)
                return true;
            {
                // If the user agrees, the view closes only after a successful save; a failed
                // validation or save keeps it open.
                var saveResult = await SaveChanges();
                if (saveResult)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Runs as async void from the AutocompleteText setter, so the setter does not wait for the
        /// search.
        /// </summary>
        private async void InitPatients(string query)
        {
            // Clearing the text also clears the suggestion list.
            if (string.IsNullOrEmpty(query))
            {
                PatientsAutocomplete = null;
                return;
            }
            // Queries of one or two characters leave the previous suggestions in place; a third
            // character starts a search.
            if (query.Length < 3)
                return;

            Task SearchPatients()
            {
                async Task InternalSearchPatients()
                {
                    // The search uses AutocompleteText as it is when this runs, not the query
                    // argument, so it picks up text typed after the call began.
                    var searchResult = await _patientCacheService.SearchPatientsForAutoComplete(AutocompleteText);

                    PatientsAutocomplete = new MvxObservableCollection<PatientFioView>(searchResult);
                }
                return InternalSearchPatients();
            }
            // Task.Run moves the wrapped search off the calling thread.
            await Task.Run(() => ServerCommandWrapperService.ServerCommandWrapperParallel(SearchPatients));
        }

        private void DeleteRelationship(string patientId)
        {
            // Rows are matched by Id, and an id not in the list is ignored.
            var itemToDelete = RelatedPatients.FirstOrDefault(x => x.Id == patientId);
            if (itemToDelete == null)
                return;
            RelatedPatients.Remove(itemToDelete);
        }

        private bool NeedUpdate()
        {
            // When CheckFields finds no change, only a difference between the baseline and the
            // current relationship ids leads to a save.
            if (CheckFields())
                return true;

            // Both sequences are null in Create mode when no links were added; how UnorderedEqual
            // handles null is decided by that extension.
            var relatedPatientsIdList = _relatedPatientViews?.Select(x => x.Id);
            var relatedPatientIdList = RelatedPatients?.Select(x => x.Id);
            if (relatedPatientsIdList.UnorderedEqual(relatedPatientIdList))
                return false;

            return true;
        }

        private bool CheckFields()
        {
            // With no loaded patient (Create mode), any non-blank text field, a chosen gender, or
            // an existing RelatedPatients collection counts as a change.
            if (_patient == null)
            {
                if (string.IsNullOrWhiteSpace(LastName) && string.IsNullOrWhiteSpace(Name) &&
                    string.IsNullOrWhiteSpace(PaternalName) && string.IsNullOrWhiteSpace(Phone) &&
                    string.IsNullOrWhiteSpace(Email) && string.IsNullOrWhiteSpace(Comment) &&
                    string.IsNullOrWhiteSpace(CurrentGender) && RelatedPatients == null)
                    return SelectedDate.HasValue && SelectedDate.Value != default(DateTime);
                return true;
            }
            var relatedPatientsIdList = _relatedPatientViews?.Select(x => x.Id);
            var relatedPatientIdList = RelatedPatients?.Select(x => x.Id);
            // In Update mode each field is compared with the loaded entity. An email that is
            // non-empty but invalid also counts as a change, so closing brings up the prompt and
            // saving then shows the email error.
            if (LastName != _patient.LastName || Name != _patient.Name || PaternalName != _patient.PaternalName ||
                Phone.RawPhoneNumber() != _patient.Phone.RawPhoneNumber() || Email != _patient.Email ||
                (!string.IsNullOrEmpty(Email) && !Email.IsValidEmail()) || Comment != _patient.Comment ||
                CurrentGender != GenderHelper.GetCurrentGenderString(_patient.Gender) ||
                (SelectedDate != null && !SelectedDate.DayPrecisionEquals(_patient.Birthday)) ||
                !relatedPatientsIdList.UnorderedEqual(relatedPatientIdList))
                return true;
            return false;
        }

        async Task<bool> SaveChanges()
        {
            // Validation runs in a fixed order: last name, name, gender, birthday present,
            // birthday valid, email format. The first check that fails shows an alert and returns
            // false without calling the service.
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

            // A gender string that GenderHelper maps to Gender.Unknown, such as one never chosen,
            // blocks the save.
            if (GenderHelper.GetCurrentGender(CurrentGender) == Gender.Unknown)
            {
                await AsyncAlertFromResources("ChooseGenderErrorText");
                return false;
            }

            if (!SelectedDate.HasValue)
            {
                await AsyncAlertFromResources("SelectBirthdayDateErrorText");
                return false;
            }

            if (!SelectedDate.IsValidBirthday())
            {
                await AsyncAlertFromResources("InvalidBirthdayDateErrorText");
                return false;
            }

            if (!string.IsNullOrEmpty(Email) && !Email.IsValidEmail())
            {
                await AsyncAlertFromResources("Patient.InvalidEmail.Error");
                return false;
            }

            // Set inside the local function and read after the wrapper returns; it stays false
            // unless the service reports success.
            var saveResult = false;
            async Task SavePatient()
            {
                var patient = new Patient
                {
                    Id = _patientId,
                    PaternalName = PaternalName,
                    LastName = LastName,
                    Name = Name,
                    Gender = GenderHelper.GetCurrentGender(CurrentGender),
                    Birthday = SelectedDate?.ToLocalTime(),
                    Email = Email,
                    Phone = Phone.RawPhoneNumber(),
                    Comment = Comment,
                    Relationships = RelatedPatients?.Select(x => x.ToRelationship())
                };
                // A fresh Guid is made on every Create attempt and stored in _patientId before the
                // service call, so a retry after a failure uses yet another id.
                if (_operation == Operation.Create)
                {
                    _patientId = Guid.NewGuid().ToString();
                    patient.Id = _patientId;
                }
                var result = await _patientOperationService.SavePatient(patient);
                if (!result.OperationSucceeded)
                {
                    // On failure the service's Result text is used as the resource key for the
                    // alert.
                    await AsyncAlertFromResources(result.Result);
                }
                else
                {
                    saveResult = true;
                }
            }
            // The wrapper runs the save with the busy indicator shown, and the method returns only
            // after it has finished.
            await ServerCommandWrapperService.ServerCommandWrapperWithBusy(SavePatient);
            return saveResult;
        }
    }
}
