/*
 * Gathers the text and totals for a printed order form. Prepare copies the doctor, patient and
 * department ids, the order timestamp, working days, barcode, web access code and services from
 * the navigation parameter. Initialize then loads the company, patient, department and doctor from
 * their caches and fills the name, birthday, gender, age and contact strings. The barcode, the
 * dates and the amount totals are computed from the stored fields each time they are read.
 * Initialize raises OrderDateString explicitly and sets two flags for services with codes 2458 and
 * 2459.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using welbeTra.Core.Common.Enums;
using welbeTra.Core.Helpers;
using welbeTra.Core.Units.Companies.Entities;
using welbeTra.Core.Units.Companies.Services.Abstractions;
using welbeTra.Core.Units.Departments.Entities;
using welbeTra.Core.Units.Departments.Services.Abstractions;
using welbeTra.Core.Units.Doctors.Entities;
using welbeTra.Core.Units.Doctors.Services.Abstractions;
using welbeTra.Core.Units.Orders.Models;
using welbeTra.Core.Units.Patients.Entities;
using welbeTra.Core.Units.Patients.Services.Abstractions;
using welbeTra.Core.Units.Profile.Abstractions;
using welbeTra.Core.ViewModels.Abstract;
using welbeTra.Core.ViewModels.Orders.ViewModelUnits;

namespace welbeTra.Core.ViewModels.Orders
{
    public class PrintOrderViewModel : BaseViewModel
    {
        private readonly ICompanyCacheService _companyCacheService;
        private readonly IProfileService _profileService;
        private readonly IPatientCacheService _patientCacheService;
        private readonly IDoctorCacheService _doctorCacheService;
        private readonly IDepartmentCacheService _departmentCacheService;

        private string _patientId;
        private string _doctorId;
        private long _workingDays;
        private long _orderTime;
        private long _barcode;
        private string _departmentId;
        private string _webAccessCode;
        private CompanyEntity _company;
        private List<PrintOrderServiceView> _itemsSource;

        public PrintOrderViewModel(
            ICompanyCacheService companyCacheService, 
            IProfileService profileService,
            IPatientCacheService patientCacheService,
            IDoctorCacheService doctorCacheService,
            IDepartmentCacheService departmentCacheService)
        {

            _companyCacheService = companyCacheService;
            _profileService = profileService;
            _patientCacheService = patientCacheService;
            _doctorCacheService = doctorCacheService;
            _departmentCacheService = departmentCacheService;
        }

        public override void Prepare(ViewModelParameter parameter)
        {
            // A null parameter or a null deserialised result returns early and leaves every field
            // at its default, including a null ItemsSource.
            var viewModelParameter = parameter?.Deserialize<PrintOrderViewModelParameter>();
            if (viewModelParameter == null)
                return;

            _doctorId = viewModelParameter.DoctorId;
            _patientId = viewModelParameter.PatientId;
            _orderTime = viewModelParameter.OrderDate;
            _workingDays = viewModelParameter.WorkingDays;
            _departmentId = viewModelParameter.DepartmentId;
            _barcode = viewModelParameter.Barcode;
            _webAccessCode = viewModelParameter.WebAccessCode;
            ItemsSource = viewModelParameter.Services;
            
        }

        public bool IsCovidOrder { get; set; }
        public bool IsCovidOrder2459 { get; set; }

        public string DepartmentName { get; set; }

        public string PatientFullName { get; set; }
        
        public string PatientBirthday { get; set; }
        
        public string DoctorFullName { get; set; }
        public string PatientAge { get; set; }
        public string PatientGender { get; set; }
        public string PatientEmail { get; set; }
        public string PatientPhone { get; set; }


        /// <summary>
        /// The stored long is printed as plain decimal digits; before Prepare runs this is "0".
        /// </summary>
        public string Barcode => $"{_barcode}";

        public string WebAccessCode => $"{_webAccessCode}";

        /// <summary>
        /// Uses the device's current local date at the moment of reading, not the order date.
        /// </summary>
        public string PrintDateString => string.Format("{0:dd.MM.yyyy}",DateTime.Today);

        public CompanyEntity Company
        {
            get => _company;
            set => SetProperty(ref _company, value);
        }

        public List<PrintOrderServiceView> ItemsSource
        {
            get => _itemsSource;
            set => SetProperty(ref _itemsSource, value);
        }

        /// <summary>
        /// Both totals are summed again from ItemsSource on every read, so they follow any change
        /// to the list contents.
        /// </summary>
        public double DiscountAmount => ItemsSource.Sum(x => x.DiscountAmount);

        public double Amount => ItemsSource.Sum(x => x.Amount);

        public string OrderDateString => string.Format("{0:dd.MM.yyyy}", DateConvertor.UnixTimeStampToDateTime(_orderTime));
        /// <summary>
        /// The finish date adds WorkingDays plus one calendar day to the order date. For example,
        /// WorkingDays 3 gives the order day plus 4 days; weekends are not skipped.
        /// </summary>
        public string OrderFinishDateString => string.Format("{0:dd.MM.yyyy}", DateConvertor.UnixTimeStampToDateTime(_orderTime).AddDays(_workingDays+1));
        

        public override async Task Initialize()
        {
            Company = await _companyCacheService.GetCompany(_profileService.Profile.CompanyId);

            var patientEntity = await _patientCacheService.GetPatient(_patientId);
            var department = await _departmentCacheService.GetDepartment(_departmentId);
            DepartmentName = department?.Name;

            // Absent name parts become empty strings. Last and first names keep a trailing space
            // so the joined full name has single spaces between parts.
            var lastPatientNamePrint = string.IsNullOrEmpty(patientEntity?.LastName) ? "" : $"{patientEntity.LastName} ";
            var namePatientPrint = string.IsNullOrEmpty(patientEntity?.Name) ? "" : $"{patientEntity.Name} ";
            var paternalPatientPrint = string.IsNullOrEmpty(patientEntity?.PaternalName) ? "" : $"{patientEntity.PaternalName}";

            PatientFullName = $"{lastPatientNamePrint}{namePatientPrint}{paternalPatientPrint}";
            PatientBirthday = $"{patientEntity?.Birthday?.ToString("dd.MM.yyyy")}";
            var gender = patientEntity?.Gender;
            // Any gender other than Gender.Female, including a null patient, produces the male
            // text.
            PatientGender =  gender == Gender.Female ? GetText("FemaleString") : GetText("MaleString");

            // PatientAge is set only when a birthday exists; otherwise it stays null.
            CalculatePatientAge(patientEntity);
            PatientEmail = patientEntity?.Email;
            PatientPhone =  patientEntity?.Phone;

            // The doctor's name is built the same way as the patient's, so a null doctor yields an
            // empty DoctorFullName.
            var doctor = await _doctorCacheService.GetDoctor(_doctorId);
            var doctorLastNamePrint = string.IsNullOrEmpty(doctor?.LastName) ? "" : $"{doctor.LastName} ";
            var doctorNamePrint = string.IsNullOrEmpty(doctor?.Name) ? "" : $"{doctor.Name} ";
            var doctorPaternalPrint = string.IsNullOrEmpty(doctor?.PaternalName) ? "" : $"{doctor.PaternalName}";
            DoctorFullName = $"{doctorLastNamePrint}{doctorNamePrint}{doctorPaternalPrint}";

            // OrderDateString is a computed property with no setter, so a bound view only picks up
            // the value derived from the prepared timestamp after this explicit notification.
            RaisePropertyChanged("OrderDateString");

            // Each flag is true when at least one service has exactly that code string.
            IsCovidOrder = ItemsSource.Any(x => x.Code == "2458");
            IsCovidOrder2459 = ItemsSource.Any(x => x.Code == "2459");
        }


        /// <summary>
        /// Computes completed years and months between the birthday and today without using day
        /// counts. It lowers the month count when the day of the month is not yet reached, then
        /// borrows a year when months go negative.
        /// </summary>
        private void CalculatePatientAge(PatientEntity patient)
        {
            if (patient?.Birthday == null)
            {
                return;
            }

            DateTime birthdayDate = patient.Birthday.Value;
            DateTime nowDate = DateTime.Today;

            int monthDiff = nowDate.Month - birthdayDate.Month;
            int yearsDiff = nowDate.Year - birthdayDate.Year;

            // If today's day of the month is earlier than the birth day, the current month is not
            // yet complete, so one month is taken off.
            if (nowDate.Day < birthdayDate.Day)
            {
                monthDiff--;
            }

            // Example: a birthday on the 20th of month 8 and today the 10th of month 3, thirty
            // years later. Months 3-8 = -5, the day check gives -6, then years drop from 30 to 29
            // and months become 6.
            if (monthDiff < 0)
            {
                yearsDiff--;
                monthDiff += 12;
            }

            // Produces text such as "29р. 6міс.", using Ukrainian abbreviations for years and
            // months.
            PatientAge = string.Format("{0}р. {1}міс.", yearsDiff,monthDiff);
        }
    }
}
