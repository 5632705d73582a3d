/*
 * Builds the settings screen for the discount types report and turns the chosen settings into a
 * server request. Initialize loads the discount and department lists for the profile's department
 * ids, builds the month names, and then restores the last saved selections onto the properties.
 * The user picks either a date range or a calendar month, plus departments, optional discounts, a
 * file format and, for mailing, addresses. ExecuteCommand and SendToMailCommand validate in the
 * same order: period type, then month or date data, then departments and format, with the mail
 * path checking addresses last. Both convert the bounds to UTC milliseconds, and SaveReportState
 * writes the selections back into the shared report state object.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using MvvmCross.Core.ViewModels;
using welbeTra.Core.Common.Abstractions;
using welbeTra.Core.Common.Enums;
using welbeTra.Core.Common.Extensions;
using welbeTra.Core.Common.Models;
using welbeTra.Core.Common.Network.Rest.Enums;
using welbeTra.Core.Helpers;
using welbeTra.Core.Resources;
using welbeTra.Core.Units.Departments.DbViews;
using welbeTra.Core.Units.Departments.Services.Abstractions;
using welbeTra.Core.Units.Discounts.DbViews;
using welbeTra.Core.Units.Discounts.Services.Abstractions;
using welbeTra.Core.Units.Profile.Abstractions;
using welbeTra.Core.Units.Reports.API.Abstractions;
using welbeTra.Core.Units.Reports.DTO;
using welbeTra.Core.Units.Reports.Enums;
using welbeTra.Core.Units.Reports.Models;
using welbeTra.Core.Units.Reports.Services.Abstractions;
using welbeTra.Core.ViewModels.Abstract;
using welbeTra.Core.Common.Models.ViewModelParameters;
using                    welbeTra.Core.PlatformAbstractions;

namespace welbeTra.Core.ViewModels.Reports
{
    public class DiscountTypesReportSettingsViewModel : BaseViewModel
    {
        private readonly IFilesFetchService _filesFetchService;
        private readonly IProfileService _profileService;
        private readonly ISaveFileService _saveFileService;
        private readonly IDiscountCacheService _discountCacheService;
        private readonly IDepartmentCacheService _departmentCacheService;
        private readonly IReportsApiService _reportsApiService;
        /// <summary>
        /// The same state object is read once in the constructor to restore the screen and written
        /// by SaveReportState after server calls.
        /// </summary>
        private readonly IReportStateService<DiscountTypesReportState> _reportStateSaveService;

        /// <summary>
        /// Zero-based index into MonthList, so 0 is the first month. The request adds 1 to get the
        /// month number, and null means no month is chosen.
        /// </summary>
        private int? _selectedMonthIndex;
        private List<string> _monthList;
        private MvxCommand _editSelectedDateFromCommand;
        public override string Title => GetText("DiscountTypes");
        /// <summary>
        /// Each name is looked up through Translator when the view model is created. RefreshLocale
        /// rebuilds only MonthList, not this list.
        /// </summary>
        private List<ReportPeriodType> _reportPeriodTypes = new List<ReportPeriodType>()
        {
            new ReportPeriodType
            {
                Name = Translator.GetText("PeriodTypeString"),
                Type = ReportPeriodEnum.Period
            },
            new ReportPeriodType
            {
                Name = Translator.GetText("MonthTypeString"),
                Type = ReportPeriodEnum.Month
            },
        };

        private List<ReportType> _reportTypes = new List<ReportType>()
        {
            new ReportType
            {
                Type = ReportTypeEnum.Simple,
                Name = Translator.GetText("SimpleReportTypeString")
            },
            new ReportType
            {
                 Type = ReportTypeEnum.Full,
                 Name = Translator.GetText("FullReportTypeString")
            }
        };
        private ReportPeriodType _selectedReportPeriodType;
        private List<ReportDiscountView> _discounts;
        private List<ReportDiscountView> _selectedDiscounts;
        private List<ReportDepartmentView> _deparmtnets;
        private List<ReportDepartmentView> _selectedDepartments;
        /// <summary>
        /// Stays null when nothing was saved before, and SaveReportState creates it on first save.
        /// </summary>
        private DiscountTypesReportState _discountTypesReportState;

        public DiscountTypesReportSettingsViewModel(
            IFilesFetchService filesFetchService,
            IProfileService profileService,
            ISaveFileService saveFileService,
            IReportStateService<DiscountTypesReportState> reportStateSaveService,
            IDiscountCacheService discountCacheService,
            IDepartmentCacheService departmentCacheService,
            IReportsApiService reportsApiService
            )
        {
            _filesFetchService = filesFetchService;
            _profileService = profileService;
            _saveFileService = saveFileService;
            _reportStateSaveService = reportStateSaveService;
            _discountCacheService = discountCacheService;
            _departmentCacheService = departmentCacheService;
            _reportsApiService = reportsApiService;

            // Only kept here, because the lists it refers to are not loaded yet; Initialize
            // applies it after loading.
            _discountTypesReportState = _reportStateSaveService.ReportState;
        }

        /// <inheritdoc />
        public override async Task Initialize()
        {
            // The loading runs inside ServerCommandWrapperWithBusy, as the server commands below
            // do.
            await ServerCommandWrapperService.ServerCommandWrapperWithBusy(async () =>
            {
                var profile = _profileService.Profile;

                // Both lists are limited to the profile's department ids, and both must be loaded
                // before RecoverReportSavedState, which matches saved ids against them.
                Discounts = await _discountCacheService.GetDiscountsForReport(profile.DepartmentIds);
                Departments = await _departmentCacheService.GetDepartmentsForReport(profile.DepartmentIds);

                InitMonths();
                // Runs after InitMonths so MonthList exists when the saved month index is applied.
                RecoverReportSavedState();
            });
        }

        /// <summary>
        /// Copies the saved values back through the public properties, so their setters run; for
        /// example, restoring a Month period type closes both calendars. Selections are rebuilt by
        /// matching saved ids against the freshly loaded lists, so an id that is no longer loaded
        /// drops out. For example, saved department ids 3 and 7 with only department 3 loaded give
        /// a selection holding just department 3. A null id list leaves that selection as it is.
        /// </summary>
        private void RecoverReportSavedState()
        {
            if (_discountTypesReportState == null)
                return;

            SelectedMonthIndex = _discountTypesReportState.SelectedMonthIndex;

            if (_discountTypesReportState.SelectedDepartmentIds != null)
            {
                SelectedDepartments = Departments.Where(x => _discountTypesReportState.SelectedDepartmentIds.Contains(x.Id)).ToList();
            }

            if (_discountTypesReportState.SelectedDiscountIds != null)
            {
                SelectedDiscounts = Discounts.Where(x => _discountTypesReportState.SelectedDiscountIds.Contains(x.Id)).ToList();
            }

            PdfSelected = _discountTypesReportState.PdfSelected;
            XlsSelected = _discountTypesReportState.XlsSelected;
            // Matched by Type so the selected value is an instance from ReportPeriodTypes rather
            // than the stored object.
            SelectedReportPeriodType = ReportPeriodTypes.FirstOrDefault(x => x.Type == _discountTypesReportState.SelectedReportPeriodType.Type);
            // Setting the dates through the properties also copies them into DisplayDateFrom and
            // DisplayDateTo.
            SelectedDateFrom = _discountTypesReportState.DateFrom;
            SelectedDateTo = _discountTypesReportState.DateTo;
            Email = _discountTypesReportState.Email;
        }

        /// <summary>
        /// Month names depend on the culture, so the list is rebuilt. The index is read before and
        /// reapplied after, so index 2 still points at the third month, now named in the new
        /// language.
        /// </summary>
        protected override void RefreshLocale()
        {
            base.RefreshLocale();
            var selectedMonthIndex = SelectedMonthIndex;
            InitMonths();
            SelectedMonthIndex = selectedMonthIndex;
        }

        /// <summary>
        /// Takes month names from the translator's culture. In .NET, MonthNames has 13 entries, and
        /// the last is empty for twelve-month calendars. The empty-string filter removes it, so
        /// list position i stays month i + 1, matching the request arithmetic. Each name is passed
        /// through GetFirstUpperCase.
        /// </summary>
        private async void InitMonths()
        {
            var dateInfo = DateTimeFormatInfo.GetInstance(Translator.CultureInfo);

            if (dateInfo == null) return;

            var months = from month in dateInfo.MonthNames
                         where !string.IsNullOrEmpty(month)
                         select month.GetFirstUpperCase()
                         ;

            MonthList = months.ToList();
        }

        public int? SelectedMonthIndex
        {
            get => _selectedMonthIndex;
            set => SetProperty(ref _selectedMonthIndex, value);
        }

        public List<string> MonthList
        {
            get => _monthList;
            set => SetProperty(ref _monthList, value);
        }

        /// <summary>
        /// Closes the end-date calendar before toggling the start-date calendar, so at most one of
        /// the two is open after this runs.
        /// </summary>
        public ICommand EditSelectedDateFromCommand
        {
            get
            {
                return _editSelectedDateFromCommand ??
                       (_editSelectedDateFromCommand = new MvxCommand(async () =>
                       {
                           ShowOpenCalendarTo = false;
                           ShowOpenCalendarFrom = !ShowOpenCalendarFrom;
                       }));
            }
        }

        /// <summary>
        /// Month periods take their bounds from the chosen month rather than the date pickers, so
        /// both calendars are closed when Month is picked.
        /// </summary>
        public ReportPeriodType SelectedReportPeriodType
        {
            get => _selectedReportPeriodType;
            set
            {
                if (value != null && value.Type == ReportPeriodEnum.Month)
                {
                    ShowOpenCalendarFrom = false;
                    ShowOpenCalendarTo = false;
                }

                SetProperty(ref _selectedReportPeriodType, value);
            }
        }

        public List<ReportPeriodType> ReportPeriodTypes
        {
            get => _reportPeriodTypes;
            set => SetProperty(ref _reportPeriodTypes, value);
        }

        public List<ReportType> ReportTypes
        {
            get => _reportTypes;
            set => SetProperty(ref _reportTypes, value);
        }

        public List<ReportDiscountView> Discounts
        {
            get => _discounts;
            set => SetProperty(ref _discounts, value);
        }

        public List<ReportDiscountView> SelectedDiscounts
        {
            get => _selectedDiscounts;
            set => SetProperty(ref _selectedDiscounts, value);
        }

        public List<ReportDepartmentView> Departments
        {
            get => _deparmtnets;
            set => SetProperty(ref _deparmtnets, value);
        }

        public List<ReportDepartmentView> SelectedDepartments
        {
            get => _selectedDepartments;
            set => SetProperty(ref _selectedDepartments, value);
        }

        public DiscountTypesReportState DiscountTypesReportState
        {
            get => _discountTypesReportState;
            set => SetProperty(ref _discountTypesReportState, value);
        }

        /// <summary>
        /// Raw start date; a null value makes CheckDatesPeriodTypeData reject a date-range report.
        /// </summary>
        private DateTime? _selectedDateFrom;
        public DateTime? SelectedDateFrom
        {
            get => _selectedDateFrom;
            set
            {
                // The setter also mirrors the value into DisplayDateFrom, so restored or computed
                // dates show up in both properties.
                SetProperty(ref _selectedDateFrom, value);
                DisplayDateFrom = value;
            }
        }

        private DateTime? _displayDateFrom;
        public DateTime? DisplayDateFrom
        {
            get => _displayDateFrom;
            set => SetProperty(ref _displayDateFrom, value);
        }

        /// <summary>
        /// Toggled by EditSelectedDateFromCommand, and cleared by the end-date command and by
        /// choosing the Month period type.
        /// </summary>
        private bool _showOpenCalendarFrom;
        public bool ShowOpenCalendarFrom
        {
            get => _showOpenCalendarFrom;
            set => SetProperty(ref _showOpenCalendarFrom, value);
        }

        private MvxCommand _editSelectedDateToCommand;
        public ICommand EditSelectedDateToCommand
        {
            get
            {
                return _editSelectedDateToCommand ??
                       (_editSelectedDateToCommand = new MvxCommand(async () =>
                       {
                           // Mirrors the start-date command: the other calendar is closed first.
                           ShowOpenCalendarFrom = false;
                           ShowOpenCalendarTo = !ShowOpenCalendarTo;
                       }));
            }
        }

        private DateTime? _selectedDateTo;
        public DateTime? SelectedDateTo
        {
            get => _selectedDateTo;
            set
            {
                // As with the start date, the display copy follows every assignment.
                SetProperty(ref _selectedDateTo, value);
                DisplayDateTo = value;
            }
        }

        private DateTime? _displayDateTo;
        public DateTime? DisplayDateTo
        {
            get => _displayDateTo;
            set => SetProperty(ref _displayDateTo, value);
        }

        private bool _showOpenCalendarTo;
        public bool ShowOpenCalendarTo
        {
            get => _showOpenCalendarTo;
            set => SetProperty(ref _showOpenCalendarTo, value);
        }

        /// <summary>
        /// PdfSelected and XlsSelected are separate flags. The request uses Pdf whenever
        /// PdfSelected is true, so both true gives Pdf; CheckReportInfo requires at least one of
        /// them.
        /// </summary>
        private bool _pdfSelected;
        public bool PdfSelected
        {
            get => _pdfSelected;
            set => SetProperty(ref _pdfSelected, value);
        }

        private bool _xlsSelected;
        public bool XlsSelected
        {
            get => _xlsSelected;
            set => SetProperty(ref _xlsSelected, value);
        }

        private string _email;
        public string Email
        {
            get => _email;
            set => SetProperty(ref _email, value);
        }

        private MvxAsyncCommand _executeCommand;

        /// <summary>
        /// Validates the settings, downloads the report bytes and then saves or opens them. The
        /// save or open step runs outside the wrapper, after the server work has finished.
        /// </summary>
        public IMvxAsyncCommand ExecuteCommand
        {
            get
            {
                return _executeCommand ??
                       (_executeCommand = new MvxAsyncCommand(async () =>
                       {
                           GetDiscountTypesReportData discountTypesReportData = null;
                           // Starts as a failure so that any early return from validation inside
                           // the wrapper also stops the file handling below.
                           var serverResult = TryResult.Unsucceed<byte[]>();

                           await ServerCommandWrapperService.ServerCommandWrapperWithBusy(async () =>
                           {
                               var isValid = await CheckSelectedTypeAndPeriod();

                               if (!isValid)
                                   return;

                               // Placeholders; the Month and Period branches below replace them.
                               var dateStart = DateTime.Today;
                               var dateEnd = DateTime.Today;

                               if (SelectedReportPeriodType.Type == ReportPeriodEnum.Month)
                               {
                                   var isMonthDataValid = await CheckMonthPeriodTypeData();

                                   if (!isMonthDataValid)
                                       return;

                                   // Always uses the current year. The start is midnight on the
                                   // first of the chosen month, and the end is one second before
                                   // the first of the next month. Index 1 gives the second month's
                                   // first day to its last day at 23:59:59. Index 11 rolls the end
                                   // into January of next year, minus one second, which is 31
                                   // December 23:59:59.
                                   dateStart = new DateTime(DateTime.Today.Year, SelectedMonthIndex.Value + 1, 1);
                                   dateEnd = (new DateTime(SelectedMonthIndex.Value == 11 ? DateTime.Today.Year + 1 : DateTime.Today.Year, SelectedMonthIndex.Value == 11 ? 1 : SelectedMonthIndex.Value + 2, 1)).AddSeconds(-1);

                                   // The computed bounds are written back so the file name shows
                                   // the month's dates and SaveReportState stores them; this also
                                   // updates the display dates.
                                   SelectedDateFrom = dateStart;
                                   SelectedDateTo = dateEnd;
                               }

                               if (SelectedReportPeriodType.Type == ReportPeriodEnum.Period)
                               {
                                   var isPeriodDataValid = await CheckDatesPeriodTypeData();

                                   if (!isPeriodDataValid)
                                       return;

                                   // The time of day on the picked dates is dropped. Picking the
                                   // 5th at 14:30 and the 10th gives 00:00:00 on the 5th to
                                   // 23:59:59 on the 10th, so the last day is included.
                                   dateStart = SelectedDateFrom.Value.Date;
                                   dateEnd = SelectedDateTo.Value.Date.AddHours(23).AddMinutes(59).AddSeconds(59);
                               }

                               // Local bounds are converted to UTC before being turned into
                               // milliseconds. A null discount selection sends null
                               // IncludeDiscountIds, while departments are guaranteed non-empty by
                               // CheckReportInfo.
                               discountTypesReportData = new GetDiscountTypesReportData
                               {
                                   DateStart = dateStart.ToUniversalTime().DateTimeInUtcMilliseconds(),
                                   DateEnd = dateEnd.ToUniversalTime().DateTimeInUtcMilliseconds(),
                                   DepartmentIds = SelectedDepartments?.Select(x => x.Id).ToList(),
                                   IncludeDiscountIds = SelectedDiscounts?.Select(x => x.Id).ToList(),
                                   FileType = PdfSelected ? FileTypeEnum.Pdf : FileTypeEnum.Xls,
                               };

                               // On failure GetReportFromServer has already alerted the user, and
                               // in both outcomes it has saved the state.
                               serverResult  = await GetReportFromServer(discountTypesReportData);
                           });

                           // Covers both a validation stop and a server failure; the user has
                           // already been alerted in each case.
                           if (!serverResult.OperationSucceeded)
                           {
                               return;
                           }

                           // Departments are non-null here because success implies CheckReportInfo
                           // passed. The name is the Title text, the department names joined by
                           // comma and space, then both dates as dd.MM.yyyy in parentheses.
                           var fileName = string.Join(", ", SelectedDepartments.Select(x => x.Name));
                           var resultFileName = $"{Title} - {fileName} ({SelectedDateFrom:dd.MM.yyyy} - {SelectedDateTo:dd.MM.yyyy})";


                           if (PdfSelected)
                           {
                               // A true answer takes the save branch; otherwise the bytes go to a
                               // temporary file, which is opened in ReportViewViewModel under the
                               // same display name.
                               var confirmSave = await UserInteractionService.ConfirmAsync(Translator.GetText("ReportsActionDialogText"), null,
                                                                                                       Translator.GetText("ReportsActionDialogSave"),
                                                                                                       Translator.GetText("ReportsActionDialogOpen"));
                               if (confirmSave)
                               {
                                   _saveFileService.SaveFile(serverResult.Result, FileTypeEnum.Pdf, resultFileName);
                               }
                               else
                               {
                                   var filePath = await _saveFileService.SaveTempFile(serverResult.Result);

                                   await NavigationService.Navigate<ReportViewViewModel, ViewModelParameter>(
                                       new ViewModelParameter(new OpenReportToViewParameter(filePath, resultFileName)));
                               }
                           }
                           else
                           {
                               // XLS output is always saved directly, without asking the user.
                               _saveFileService.SaveFile(serverResult.Result, FileTypeEnum.Xls, resultFileName);
                           }

                       }));
            }
        }

        /// <summary>
        /// Fetches the report file and saves the state in both outcomes, so the settings survive a
        /// "no data" reply. A failure alerts NoDataForCurrentPeriodString and returns an
        /// unsucceeded result. Success wraps the Report bytes, which are null if the reply carried
        /// no Result.
        /// </summary>
        private async Task<TryResult<byte[]>> GetReportFromServer(GetDiscountTypesReportData discountTypesReportData)
        {
            var result = await _filesFetchService.GetDiscountTypesReport(discountTypesReportData);
            var succeed = result.OperationSucceeded;
            var encodedFile = result.Result?.Report;

            if (!succeed)
            {
                SaveReportState();
                await AsyncAlertFromResources("NoDataForCurrentPeriodString");
                return TryResult.Unsucceed<byte[]>();
            }

            SaveReportState();

            return TryResult.Create(true, encodedFile);
        }

        private MvxAsyncCommand _sendToMailCommand;

        /// <summary>
        /// Mirrors ExecuteCommand's validation and date arithmetic. Unlike ExecuteCommand, it does
        /// not write the month bounds back into the date properties. It then checks the addresses
        /// and asks the server to mail the report instead of returning bytes.
        /// </summary>
        public IMvxAsyncCommand SendToMailCommand
        {
            get
            {
                return _sendToMailCommand ??
                       (_sendToMailCommand = new MvxAsyncCommand(async () =>
                       {
                           await ServerCommandWrapperService.ServerCommandWrapperWithBusy(async () =>
                           {
                               var isValid = await CheckSelectedTypeAndPeriod();

                               if (!isValid)
                                   return;

                               var dateStart = DateTime.Today;
                               var dateEnd = DateTime.Today;

                               // Here SelectedDateFrom and SelectedDateTo keep their previous
                               // values in Month mode, so the saved state holds those rather than
                               // the month bounds.
                               if (SelectedReportPeriodType.Type == ReportPeriodEnum.Month)
                               {
                                   var isMonthDataValid = await CheckMonthPeriodTypeData();

                                   if (!isMonthDataValid)
                                       return;

                                   dateStart = new DateTime(DateTime.Today.Year, SelectedMonthIndex.Value + 1, 1);
                                   // The mail request takes the same month end as the file
                                   // request, the last second of the month.
                                   dateEnd = (new DateTime(SelectedMonthIndex.Value == 11 ? DateTime.Today.Year + 1 : DateTime.Today.Year, SelectedMonthIndex.Value == 11 ? 1 : SelectedMonthIndex.Value + 2, 1)).AddSeconds(-1);
                               }

                               if (SelectedReportPeriodType.Type == ReportPeriodEnum.Period)
                               {
                                   var isPeriodDataValid = await CheckDatesPeriodTypeData();

                                   if (!isPeriodDataValid)
                                       return;

                                   dateStart = SelectedDateFrom.Value.Date;
                                   // The mail request ends the period at 23:59:59 of the last day,
                                   // as the file request does.
                                   dateEnd = SelectedDateTo.Value.Date.AddHours(23).AddMinutes(59).AddSeconds(59);
                               }

                               // Runs after the period checks, so date and selection problems are
                               // reported before address problems.
                               var emailsResult = await CheckEmails(Email);

                               if (!emailsResult.OperationSucceeded)
                                   return;

                               var getDiscountTypesReportData = new GetDiscountTypesReportToMailData
                               {
                                   DateStart = dateStart.ToUniversalTime().DateTimeInUtcMilliseconds(),
                                   DateEnd = dateEnd.ToUniversalTime().DateTimeInUtcMilliseconds(),
                                   DepartmentIds = SelectedDepartments?.Select(x => x.Id).ToList(),
                                   IncludeDiscountIds = SelectedDiscounts?.Select(x => x.Id).ToList(),
                                   FileType = PdfSelected ? FileTypeEnum.Pdf : FileTypeEnum.Xls,
                                   Emails = emailsResult.Result
                               };

                               // Runs inside the busy wrapper, unlike the file save in
                               // ExecuteCommand.
                               await GetReportToMail(getDiscountTypesReportData);
                           });
                       },
                           null, false));
            }
        }

        /// <summary>
        /// The state is saved only when the mail request succeeds; a failure just shows the "no
        /// data" alert.
        /// </summary>
        private async Task GetReportToMail(GetDiscountTypesReportToMailData getDiscountTypesReportData)
        {
            var result = await _reportsApiService.GetDiscountTypesReportToMail(getDiscountTypesReportData);
            var succeed = result.OperationSucceeded;

            if (!succeed)
            {
                await AsyncAlertFromResources("NoDataForCurrentPeriodString");
                return;
            }

            SaveReportState();
        }
            
        /// <summary>
        /// Creates the state object on first use, then copies the current settings into it.
        /// Discounts and departments are stored as id lists, and a null selection is kept as null.
        /// The object is handed to the service and persisted with SaveState, so the next instance
        /// of this view model reads it in its constructor.
        /// </summary>
        private void SaveReportState()
        {
            if (_discountTypesReportState == null)
                _discountTypesReportState = new DiscountTypesReportState();

            _discountTypesReportState.SelectedMonthIndex = SelectedMonthIndex;
            _discountTypesReportState.DateFrom = SelectedDateFrom;
            _discountTypesReportState.DateTo = SelectedDateTo;
            _discountTypesReportState.SelectedReportPeriodType = SelectedReportPeriodType;
            _discountTypesReportState.PdfSelected = PdfSelected;
            _discountTypesReportState.XlsSelected = XlsSelected;
            _discountTypesReportState.SelectedDiscountIds = SelectedDiscounts?.Select(x => x.Id).ToList();
            _discountTypesReportState.SelectedDepartmentIds = SelectedDepartments?.Select(x => x.Id).ToList();
            _discountTypesReportState.Email = Email;

            _reportStateSaveService.ReportState = _discountTypesReportState;
            _reportStateSaveService.SaveState();
        }

        /// <summary>
        /// Shared by both period checks, so it runs only after their own checks pass. Departments
        /// must be non-empty and at least one format flag set; discounts may be left unselected.
        /// </summary>
        private async Task<bool> CheckReportInfo()
        {
            if (SelectedDepartments == null || !SelectedDepartments.Any())
            {
                await AsyncAlertFromResources("SelectDepartmentString");
                return false;
            }

            if (!PdfSelected && !XlsSelected)
            {
                await AsyncAlertFromResources("NoFileTypeSelected");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Addresses are comma-separated and each piece must pass IsValidEmail. The first invalid
        /// one stops the check with an alert that names it. With two addresses where only the
        /// second fails, the alert names the second and no request is sent. On success the split
        /// list becomes the request's Emails.
        /// </summary>
        private async Task<TryResult<List<string>>> CheckEmails(string emailsString)
        {
            if (string.IsNullOrEmpty(emailsString))
            {
                await AsyncAlertFromResources("PleaseEnterEmail");
                return TryResult.Unsucceed<List<string>>();
            }

            var emails = emailsString.SplitWithTrim(',');

            if (emails == null || !emails.Any())
            {
                await AsyncAlertFromResources("PleaseEnterEmail");
                return TryResult.Unsucceed<List<string>>();
            }

            foreach (var email in emails)
            {
                if (!email.IsValidEmail())
                {
                    await AsyncAlertFromResources(string.Format(Translator.GetText("EmailNotValidString"), email));
                    return TryResult.Unsucceed<List<string>>();
                }
            }

            return TryResult.Create(true, emails);
        }

        /// <summary>
        /// Equal start and end dates are accepted, which gives a one-day report once ExecuteCommand
        /// extends the end to 23:59:59.
        /// </summary>
        private async Task<bool> CheckDatesPeriodTypeData()
        {
            if (!SelectedDateFrom.HasValue || !SelectedDateTo.HasValue)
            {
                await AsyncAlertFromResources("SelectPeriodDatesString");
                return false;
            }

            if (SelectedDateTo.Value < SelectedDateFrom.Value)
            {
                await AsyncAlertFromResources("WrongPeriodDataString");
                return false;
            }

            var reportInfoIsValid = await CheckReportInfo();

            if (!reportInfoIsValid)
                return false;

            return true;
        }

        /// <summary>
        /// Only checks that a month is chosen; the year is always taken from today's date by the
        /// callers.
        /// </summary>
        private async Task<bool> CheckMonthPeriodTypeData()
        {
            if (!SelectedMonthIndex.HasValue)
            {
                await AsyncAlertFromResources("SelectMonthString");
                return false;
            }

            var reportInfoIsValid = await CheckReportInfo();

            if (!reportInfoIsValid)
                return false;

            return true;
        }

        /// <summary>
        /// Only checks that a type is chosen, and the callers branch on Month and Period after
        /// this.
        /// </summary>
        private async Task<bool> CheckSelectedTypeAndPeriod()
        {
            if (SelectedReportPeriodType == null)
            {
                await AsyncAlertFromResources("SelectReportPeriodTypeString");
                return false;
            }

            return true;
        }
    }
}
