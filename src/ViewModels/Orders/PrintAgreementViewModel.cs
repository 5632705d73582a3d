/*
 * Gathers the text shown on a printed patient agreement. Prepare reads the patient id, the order
 * timestamp and the service list from the navigation parameter, and Initialize must run after it.
 * Initialize loads the company for the profile's company id and the patient from the caches. It
 * then formats the order date, the name variants, contacts, birthday and gender text, and a
 * shortened company name. It also sets a flag when any service carries one of seven listed codes.
 * Only Company, OrderDateString and ItemsSource raise change notifications through SetProperty;
 * the patient strings are plain properties filled during Initialize.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using welbeTra.Core.Common.Enums;
using welbeTra.Core.Helpers;
using welbeTra.Core.Units.Companies.Entities;
using welbeTra.Core.Units.Companies.Services.Abstractions;
using welbeTra.Core.Units.Orders.Models;
using welbeTra.Core.Units.Patients.Entities;
using welbeTra.Core.Units.Patients.Services.Abstractions;
using welbeTra.Core.Units.Profile.Abstractions;
using welbeTra.Core.ViewModels.Abstract;
using welbeTra.Core.ViewModels.Orders.ViewModelUnits;

namespace welbeTra.Core.ViewModels.Orders
{
    public class PrintAgreementViewModel : BaseViewModel
    {
        private readonly ICompanyCacheService _companyCacheService;
        private readonly IProfileService _profileService;
        private readonly IPatientCacheService _patientCacheService;
        
        private string _patientId;
        private long _orderDate;
        private CompanyEntity _company;
        private string _orderDateString;
        private List<PrintOrderServiceView> _itemsSource;


        public PrintAgreementViewModel(
            ICompanyCacheService companyCacheService, 
            IProfileService profileService,
            IPatientCacheService patientCacheService)
        {

            _companyCacheService = companyCacheService;
            _profileService = profileService;
            _patientCacheService = patientCacheService;
        }

        public override void Prepare(ViewModelParameter parameter)
        {
            // The null-conditional call skips deserialising when no parameter was passed; a null
            // result in either case leaves the id, the date and ItemsSource at their defaults.
            var viewModelParameter = parameter?.Deserialize<AgreementViewModelParameter>();
            if (viewModelParameter == null)
                return;

            _patientId = viewModelParameter.PatientId;
            _orderDate = viewModelParameter.OrderDate;
            ItemsSource = viewModelParameter.Services;
        }
        
        public CompanyEntity Company
        {
            get => _company;
            set => SetProperty(ref _company, value);
        }

        public string OrderDateString
        {
            get => _orderDateString; 
            set => SetProperty(ref _orderDateString, value);
        }

        public string PatientFio { get; set; }

        public string PatientBirthday { get; set; }
        public string PatientPhone { get; set; }
        public string PatientEmail { get; set; }
        public string PatientFullName { get; set; }
        public string PatientBirthdayShort { get; set; }
        public string PatientGender { get; set; }
        public string PatientEmailShort { get; set; }
        public string PatientPhoneShort { get; set; }
        public string CompanyShortName { get; set; }
        public bool IsCovidAgreement { get; set; }

        public List<PrintOrderServiceView> ItemsSource
        {
            get => _itemsSource;
            set => SetProperty(ref _itemsSource, value);
        }

        public override async Task Initialize()
        {
            Company = await _companyCacheService.GetCompany(_profileService.Profile.CompanyId);
            
            var patientEntity = await _patientCacheService.GetPatient(_patientId);
            
            // The Unix timestamp is turned into a DateTime and printed with two-digit day and
            // month and a four-digit year, joined by dots.
            OrderDateString = DateConvertor.UnixTimeStampToDateTime(_orderDate).ToString("dd.MM.yyyy");
            
            // Each name part becomes empty when the patient or the value is absent. Last and first
            // names carry a trailing space so the parts join with single spaces, while the
            // paternal name has none; with only LastName "A" and Name "B" the result is "A B "
            // with a trailing space.
            var lastPatientNamePrint = string.IsNullOrEmpty(patientEntity?.LastName) ? "" : $"{patientEntity.LastName} ";
            var namePatientPrint = string.IsNullOrEmpty(patientEntity?.Name) ? "" : $"{patientEntity.Name} ";
            var paternalPatientPrint = string.IsNullOrEmpty(patientEntity?.PaternalName) ? "" : $"{patientEntity.PaternalName}";

            // The same name parts are used twice: here with ", " appended so the value can sit
            // inside the agreement sentence, and below as PatientFullName with no suffix.
            PatientFio = $"{lastPatientNamePrint}{namePatientPrint}{paternalPatientPrint}, ";
            // The phone and email sentence fragments are empty when the value is empty; otherwise
            // they get a Ukrainian label in front and a trailing comma.
            PatientPhone = string.IsNullOrEmpty(patientEntity?.Phone) ? "" : $"тел. {patientEntity?.Phone},";
            PatientEmail = string.IsNullOrEmpty(patientEntity?.Email) ? "" : $"електронна адреса {patientEntity?.Email},";
            // Unlike phone and email, the birthday fragment always keeps its label and comma, so a
            // null birthday prints the label with nothing before the comma.
            PatientBirthday = $"дата народження {patientEntity?.Birthday?.ToString("dd.MM.yyyy")},";
            PatientFullName = $"{lastPatientNamePrint}{namePatientPrint}{paternalPatientPrint}";
            PatientBirthdayShort = $"{patientEntity?.Birthday?.ToString("dd.MM.yyyy")}";
            var gender = patientEntity?.Gender;
            // Only Gender.Female selects the female text; any other value, including a null
            // patient, gets the male text.
            PatientGender =  gender == Gender.Female ? GetText("FemaleString") : GetText("MaleString");
            PatientEmailShort = patientEntity?.Email;
            PatientPhoneShort =  patientEntity?.Phone;
            // Relies on GetCompany returning a company, since a null Company throws
            // NullReferenceException here. The full Ukrainian legal-form phrase is replaced by its
            // abbreviation wherever it occurs in the name.
            CompanyShortName = _company.Name.Replace("Товариство з обмеженою відповідальністю", "ТОВ");

            // True when at least one service code equals one of the seven listed strings. The
            // check reads ItemsSource, so Prepare must have set it first.
            IsCovidAgreement = ItemsSource.Any(x =>
                x.Code == "2451"
                || x.Code == "2452"
                || x.Code == "2456"
                || x.Code == "2458"
                || x.Code == "2459"
                || x.Code == "3363"
                || x.Code == "3364");
        }
    }
}
