/*
 * Backs a form for a patients report: the user picks a date range or a calendar month, one or more
 * departments, PDF or XLS output and, for mailing, a comma-separated list of addresses. Initialize
 * loads the departments for the profile's department ids, builds localized month names, defaults
 * to the date-range mode and then restores any saved form state from the report state service.
 * ExecuteCommand downloads the report bytes and then saves or opens the file. SendToMailCommand
 * asks the reports API to email the report instead. Both commands validate inside the busy
 * wrapper, turn the selection into start and end instants, and persist the form state only after
 * the server call succeeds.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using MvvmCross.Core.ViewModels;
using welbeTra.Core.Common.Abstractions;
using welbeTra.Core.Common.Extensions;
using welbeTra.Core.Common.Models;
using welbeTra.Core.Common.Models.ViewModelParameters;
using welbeTra.Core.Helpers;
using welbeTra.Core.PlatformAbstractions;
using welbeTra.Core.Resources;
using welbeTra.Core.Units.Departments.DbViews;
using welbeTra.Core.Units.Departments.Services.Abstractions;
using welbeTra.Core.Units.Profile.Abstractions;
using welbeTra.Core.Units.Profile.Models;
using welbeTra.Core.Units.Reports.API.Abstractions;
using welbeTra.Core.Units.Reports.DTO;
using welbeTra.Core.Units.Reports.Enums;
using welbeTra.Core.Units.Reports.Models;
using welbeTra.Core.Units.Reports.Services.Abstractions;
using welbeTra.Core.ViewModels.Abstract;

namespace welbeTra.Core.ViewModels.Reports
{
    /// <summary>
    /// Bound properties are the single source of truth for both commands and for the persisted
    /// PatientsReportState; every setter goes through SetProperty, so the view is notified of each
    /// change.
    /// </summary>
    public class PatientsReportSettingsViewModel : BaseViewModel
    {
        private readonly IFilesFetchService _filesFetchService;
        private readonly IProfileService _profileService;
        private readonly ISaveFileService _saveFileService;
        private readonly IDepartmentCacheService _departmentCacheService;
        private readonly IReportsApiService _reportsApiService;
        private readonly IReportStateService<PatientsReportState> _reportStateSaveService;
        /// <summary>
        /// Zero-based index into MonthList; the date math adds 1 to get the calendar month, so 0
        /// means the first month.
        /// </summary>
        private int? _selectedMonthIndex;
        private List<string> _monthList;
        /// <summary>
        /// Command fields are created lazily on first access of their property and then reused.
        /// </summary>
        private MvxCommand _editSelectedDateFromCommand;
        private ReportPeriodType _selectedReportPeriodType;
        private List<ReportDepartmentView> _deparmtnets;
        private List<ReportDepartmentView> _selectedDepartments;
        private PatientsReportState _patientsReportState;

        private DateTime? _selectedDateFrom;
        private DateTime? _displayDateFrom;
        private bool _showOpenCalendarFrom;
        private MvxCommand _editSelectedDateToCommand;
        private DateTime? _selectedDateTo;
        private DateTime? _displayDateTo;
        private bool _showOpenCalendarTo;
        private bool _pdfSelected;
        private bool _xlsSelected;
        private string _email;
        private MvxAsyncCommand _executeCommand;
        private MvxAsyncCommand _sendToMailCommand;

        #region Main propreties

        public override string Title => GetText("PatientsReportTitle");

        #endregion

        public PatientsReportSettingsViewModel(
            
            IFilesFetchService filesFetchService,
            IProfileService profileService,
            ISaveFileService saveFileService,
            IDepartmentCacheService departmentCacheService,
            IReportsApiService reportsApiService,
            IReportStateService<PatientsReportState> reportStateSaveService)
        {
            _filesFetchService = filesFetchService;
            _profileService = profileService;
            _saveFileService = saveFileService;
            _reportStateSaveService = reportStateSaveService;
            _departmentCacheService = departmentCacheService;
            _reportsApiService = reportsApiService;
            // Taken from the state service at construction; it may be null before any report has
            // succeeded, in which case RecoverReportSavedState does nothing and SaveReportState
            // creates a new instance.
            _patientsReportState = _reportStateSaveService.ReportState;
        }

        public override async Task Initialize()
        {
            // Everything runs inside the busy wrapper. Departments must be loaded before the saved
            // state is restored, because saved department ids are matched against this list.
            await ServerCommandWrapperService.ServerCommandWrapperWithBusy(async () =>
            {
                var profile = _profileService.Profile;

                Departments = await _departmentCacheService.GetDepartmentsForReport(profile.DepartmentIds);
                
                InitMonths();

                // Sets the default mode; RecoverReportSavedState runs afterwards and replaces it
                // when a saved state exists.
                SelectedReportPeriodType = ReportPeriodTypes.FirstOrDefault(x => x.Type == ReportPeriodEnum.Period);

                RecoverReportSavedState();
            });
        }

        private void RecoverReportSavedState()
        {
            if (_patientsReportState == null) return;

            // Restores values in this order: month, departments, formats, period type, then dates,
            // so restoring a Month type can still close the calendars through its setter.
            SelectedMonthIndex = _patientsReportState.SelectedMonthIndex;
            // Saved ids are matched against the freshly loaded Departments, so any id no longer
            // returned for this profile is dropped; when no ids were saved, the selection is left
            // unchanged.
            if (_patientsReportState.SelectedDepartmentIds != null)
                SelectedDepartments = Departments.Where(x => _patientsReportState.SelectedDepartmentIds.Contains(x.Id))
                    .ToList();
            PdfSelected = _patientsReportState.PdfSelected;
            XlsSelected = _patientsReportState.XlsSelected;
            // Looks up the matching instance in ReportPeriodTypes by Type instead of reusing the
            // stored object, so the selection is one of the items the view lists.
            SelectedReportPeriodType =
                ReportPeriodTypes.FirstOrDefault(x => x.Type == _patientsReportState.SelectedReportPeriodType.Type);
            // The date setters also copy each value into the matching Display property.
            SelectedDateFrom = _patientsReportState.DateFrom;
            SelectedDateTo = _patientsReportState.DateTo;
            Email = _patientsReportState.Email;
        }

        /// <summary>
        /// Copies the whole form into the state object, storing departments as ids only, then hands
        /// it to the service and persists it. It is called only after a successful download or mail
        /// request.
        /// </summary>
        private void SaveReportState()
        {
            if (_patientsReportState == null)
                _patientsReportState = new PatientsReportState();

            _patientsReportState.SelectedMonthIndex = SelectedMonthIndex;
            _patientsReportState.DateFrom = SelectedDateFrom;
            _patientsReportState.DateTo = SelectedDateTo;
            _patientsReportState.SelectedReportPeriodType = SelectedReportPeriodType;
            _patientsReportState.PdfSelected = PdfSelected;
            _patientsReportState.XlsSelected = XlsSelected;
            _patientsReportState.SelectedDepartmentIds = SelectedDepartments?.Select(x => x.Id).ToList();
            _patientsReportState.Email = Email;
            _reportStateSaveService.ReportState = _patientsReportState;
            _reportStateSaveService.SaveState();
        }

        protected override void RefreshLocale()
        {
            base.RefreshLocale();

            // The index is captured and reassigned so the month selection survives MonthList being
            // replaced by names in the new culture.
            var selectedMonth = SelectedMonthIndex;
            InitMonths();
            SelectedMonthIndex = selectedMonth;
        }

        private async void InitMonths()
        {
            // Month names come from the translator's current culture, and the first letter of each
            // is upper-cased.
            var dateTimeFormatInfo = DateTimeFormatInfo.GetInstance(Translator.CultureInfo);
            if (dateTimeFormatInfo == null) return;
            // DateTimeFormatInfo.MonthNames has 13 entries, and the last is empty for 12-month
            // calendars; filtering out empty names leaves twelve, so list index i corresponds to
            // month i + 1.
            var currentMonths =
                dateTimeFormatInfo.MonthNames.Where(x => !string.IsNullOrEmpty(x))
                    .Select(x => x.GetFirstUpperCase());
            MonthList = currentMonths.ToList();
        }


        #region Bindings

        public int? SelectedMonthIndex
        {
            get { return _selectedMonthIndex; }
            set { SetProperty(ref _selectedMonthIndex, value); }
        }

        public List<string> MonthList
        {
            get { return _monthList; }
            set { SetProperty(ref _monthList, value); }
        }

         public ICommand EditSelectedDateFromCommand
        {
            get
            {
                // Toggles the From calendar and always closes the To calendar first, so at most
                // one calendar is open at a time.
                return _editSelectedDateFromCommand ?? (_editSelectedDateFromCommand = new MvxCommand(async () =>
                {
                    ShowOpenCalendarTo = false;
                    ShowOpenCalendarFrom = !ShowOpenCalendarFrom;
                }));
            }
        }

        /// <summary>
        /// Names are read from Translator once, when the view model is constructed; RefreshLocale
        /// rebuilds only the month list.
        /// </summary>
        private List<ReportPeriodType> _reportPeriodTypes = new List<ReportPeriodType>()
        {
            new ReportPeriodType()
            {
                Name = Translator.GetText("PeriodTypeString"),
                Type = ReportPeriodEnum.Period
            },
            new ReportPeriodType()
            {
                Name = Translator.GetText("MonthTypeString"),
                Type = ReportPeriodEnum.Month
            },
        };

        public ReportPeriodType SelectedReportPeriodType
        {
            get { return _selectedReportPeriodType; }
            set
            {
                // Choosing Month closes both calendars before the change is applied. Switching
                // back to Period leaves them closed until one of the edit commands opens one.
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
            get { return _reportPeriodTypes; }
            set { SetProperty(ref _reportPeriodTypes, value); }
        }

        public List<ReportDepartmentView> Departments
        {
            get { return _deparmtnets; }
            set { SetProperty(ref _deparmtnets, value); }
        }

        public List<ReportDepartmentView> SelectedDepartments
        {
            get { return _selectedDepartments; }
            set { SetProperty(ref _selectedDepartments, value); }
        }

        public PatientsReportState PatientsReportState
        {
            get { return _patientsReportState; }
            set { SetProperty(ref _patientsReportState, value); }
        }


        public DateTime? SelectedDateFrom
        {
            get { return _selectedDateFrom; }
            set
            {
                // Each assignment also overwrites DisplayDateFrom, so the display value always
                // follows the latest selected date.
                SetProperty(ref _selectedDateFrom, value);
                DisplayDateFrom = value;
            }
        }

        public DateTime? DisplayDateFrom
        {
            get { return _displayDateFrom; }
            set { SetProperty(ref _displayDateFrom, value); }
        }

        public bool ShowOpenCalendarFrom
        {
            get { return _showOpenCalendarFrom; }
            set { SetProperty(ref _showOpenCalendarFrom, value); }
        }

        public ICommand EditSelectedDateToCommand
        {
            get
            {
                // Mirror of the From command: closes From and toggles To.
                return _editSelectedDateToCommand ?? (_editSelectedDateToCommand = new MvxCommand(async () =>
                {
                    ShowOpenCalendarFrom = false;
                    ShowOpenCalendarTo = !ShowOpenCalendarTo;
                }));
            }
        }

        public DateTime? SelectedDateTo
        {
            get { return _selectedDateTo; }
            set
            {
                // Keeps DisplayDateTo equal to the newly selected end date.
                SetProperty(ref _selectedDateTo, value);
                DisplayDateTo = value;
            }
        }

        public DateTime? DisplayDateTo
        {
            get { return _displayDateTo; }
            set { SetProperty(ref _displayDateTo, value); }
        }

        public bool ShowOpenCalendarTo
        {
            get { return _showOpenCalendarTo; }
            set { SetProperty(ref _showOpenCalendarTo, value); }
        }

        public bool PdfSelected
        {
            get { return _pdfSelected; }
            set { SetProperty(ref _pdfSelected, value); }
        }

        public bool XlsSelected
        {
            get { return _xlsSelected; }
            set { SetProperty(ref _xlsSelected, value); }
        }

        public string Email
        {
            get { return _email; }
            set { SetProperty(ref _email, value); }
        }

        /// <summary>
        /// Checks shared by both period modes: a null or empty department selection fails first;
        /// otherwise at least one of PDF or XLS must be selected. Only the first failure is
        /// alerted.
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
        /// Returns the parsed address list on success. A null or empty input, or a split that
        /// yields no entries, shows the same "enter email" alert.
        /// </summary>
        private async Task<TryResult<List<string>>> CheckEmails(string emailsString)
        {
            if (string.IsNullOrEmpty(emailsString))
            {
                await AsyncAlertFromResources("PleaseEnterEmail");
                return TryResult.Unsucceed<List<string>>();
            }

            var emailsList = emailsString.SplitWithTrim(',');
            if (emailsList == null || !(emailsList.Any()))
            {
                await AsyncAlertFromResources("PleaseEnterEmail");
                return TryResult.Unsucceed<List<string>>();
            }

            // Stops at the first address that fails IsValidEmail and shows that address in the
            // formatted alert; later addresses are not checked.
            foreach (var email in emailsList)
            {
                if (email.IsValidEmail())
                    continue;

                await AsyncAlertFromResources(string.Format(Translator.GetText("EmailNotValidString"), email));
                return TryResult.Unsucceed<List<string>>();
            }

            return TryResult.Create(true, emailsList);
        }

        private async Task<bool> CheckDatesPeriodTypeData()
        {
            // Both dates are required, and an end before the start is rejected. Equal dates pass
            // and give a one-day range.
            if (!SelectedDateFrom.HasValue || !SelectedDateTo.HasValue)
            {
                await AsyncAlertFromResources("SelectPeriodDatesString");
                return false;
            }
            else if (SelectedDateTo.Value < SelectedDateFrom.Value)
            {
                await AsyncAlertFromResources("WrongPeriodDataString");
                return false;
            }

            var check = await CheckReportInfo();
            if (!check) return false;

            return true;
        }

        private async Task<bool> CheckMonthPeriodTypeData()
        {
            // A month must be chosen before the shared department and format checks run.
            if (!SelectedMonthIndex.HasValue)
            {
                await AsyncAlertFromResources("SelectMonthString");
                return false;
            }

            var check = await CheckReportInfo();
            if (!check) return false;

            return true;
        }

        private async Task<bool> CheckSelectedPeriod()
        {
            if (SelectedReportPeriodType == null)
            {
                await AsyncAlertFromResources("SelectReportPeriodTypeString");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Flow: validate the mode, compute the range, fetch the bytes inside the busy wrapper,
        /// then, outside it, build a file name and save or open the file.
        /// </summary>
        public IMvxAsyncCommand ExecuteCommand
        {
            get
            {
                return _executeCommand ?? (_executeCommand = new MvxAsyncCommand(async () =>
                {
                    // Starts as failed, so any validation return inside RunServerRequest leaves it
                    // failed and skips the file handling below.
                    var serverResult = TryResult.Unsucceed<byte[]>();

                    #region Server result getter
                    async Task RunServerRequest()
                    {
                        DateTime dateStart, dateEnd;

                        var checkPeriodTypeResult = await CheckSelectedPeriod();
                        if (!checkPeriodTypeResult) return;

                        // Placeholder values; each valid mode overwrites both, and an unknown Type
                        // would send today's date for both.
                        dateStart = dateEnd = DateTime.Today;
                        if (SelectedReportPeriodType.Type == ReportPeriodEnum.Month)
                        {
                            var checkResult = await CheckMonthPeriodTypeData();
                            if (!checkResult) return;
                            // Always uses the current year. Index 2 gives 1 March to 1 April minus
                            // one second, which is 31 March 23:59:59. Index 11 rolls the end over
                            // to 1 January of the next year, minus one second, which gives 31
                            // December 23:59:59.
                            dateStart = new DateTime(DateTime.Today.Year, SelectedMonthIndex.Value + 1, 1);
                            dateEnd =
                                new DateTime(
                                    SelectedMonthIndex.Value == 11 ? DateTime.Today.Year + 1 : DateTime.Today.Year,
                                    SelectedMonthIndex.Value == 11 ? 1 : SelectedMonthIndex.Value + 2, 1).AddSeconds(-1);


                            // Writes the month bounds back into the form, so the file name and the
                            // saved state show the actual range.
                            SelectedDateFrom = dateStart;
                            SelectedDateTo = dateEnd;
                        }

                        if (SelectedReportPeriodType.Type == ReportPeriodEnum.Period)
                        {
                            var checkResult = await CheckDatesPeriodTypeData();
                            if (!checkResult) return;
                            // Makes the range inclusive of the whole end day: From 5 May and To 7
                            // May become 5 May 00:00:00 to 7 May 23:59:59 local time.
                            dateStart = SelectedDateFrom.Value.Date;
                            dateEnd = SelectedDateTo.Value.Date.AddHours(23).AddMinutes(59)
                                .AddSeconds(59);
                        }

                        // Local times are converted to UTC before being turned into milliseconds.
                        // When both formats are checked, PDF wins, because XLS is sent only when
                        // PDF is unchecked.
                        var msg = new GetPatientsReportData
                        {
                            DateStart = DateConvertor.DateTimeInUtcMilliseconds(dateStart.ToUniversalTime()),
                            DateEnd = DateConvertor.DateTimeInUtcMilliseconds(dateEnd.ToUniversalTime()),
                            DepartmentIds = SelectedDepartments?.Select(x => x.Id).ToList(),
                            FileType = PdfSelected ? FileTypeEnum.Pdf : FileTypeEnum.Xls
                        };
                        serverResult = await GetReportFromServer(msg);
                    }
                    #endregion

                    // Only the request runs under the busy indicator; the confirm dialog and the
                    // file saving below run after it ends.
                    await ServerCommandWrapperService.ServerCommandWrapperWithBusy(RunServerRequest);

                    if (serverResult.OperationSucceeded)
                    {
                        // The file name joins the department names and formats the form dates as
                        // dd.MM.yyyy, for example "Title - A, B (start - end)".
                        // SelectedDepartments is non-null here because validation passed.
                        var departmentName = string.Join(", ",
                            SelectedDepartments.Select(x => x.Name));
                        var fileName = string.Format("{0} - {1} ({2:dd.MM.yyyy} - {3:dd.MM.yyyy})",
                            Title,
                            departmentName,
                            SelectedDateFrom,
                            SelectedDateTo);
                        if (PdfSelected)
                        {
                            // For PDF the user chooses between a permanent save and viewing. A
                            // true result saves the file; otherwise the bytes go to a temp file
                            // whose id is passed to ReportViewViewModel along with the file name.
                            var save = await UserInteractionService.ConfirmAsync(
                                welbeTra.Core.Resources.Translator.GetText("ReportsActionDialogText"), null,
                                welbeTra.Core.Resources.Translator.GetText("ReportsActionDialogSave"),
                                welbeTra.Core.Resources.Translator.GetText("ReportsActionDialogOpen"));


                            if (save)
                            {
                                _saveFileService.SaveFile(serverResult.Result, FileTypeEnum.Pdf, fileName);
                            }
                            else
                            {
                                var fileId = await _saveFileService.SaveTempFile(serverResult.Result);
                                await NavigationService.Navigate<ReportViewViewModel, ViewModelParameter>(
                                    new ViewModelParameter(
                                        new OpenReportToViewParameter(fileId, fileName)));
                            }
                        }
                        else
                            _saveFileService.SaveFile(serverResult.Result, FileTypeEnum.Xls, fileName);
                    }
                }));
            }
        }

        /// <summary>
        /// Wraps the fetch service result. Any failure shows the "no data for period" alert and
        /// returns a failed result; on success the form state is saved first, and then the report
        /// bytes are returned.
        /// </summary>
        private async Task<TryResult<byte[]>> GetReportFromServer(GetPatientsReportData patientsReportData)
        {
            byte[] result = null;
            var serverResult = await _filesFetchService.GetPatientsReport(patientsReportData);

            if (!serverResult.OperationSucceeded)
            {
                await AsyncAlertFromResources("NoDataForCurrentPeriodString");
                return TryResult.Unsucceed<byte[]>();
            }

            SaveReportState();
            result = serverResult.Result.Report;
            return TryResult.Create<byte[]>(true, result);
        }

        /// <summary>
        /// Same validation and date math as ExecuteCommand, followed by the address check;
        /// addresses are checked last, so period, department and format alerts take precedence.
        /// </summary>
        public IMvxAsyncCommand SendToMailCommand
        {
            get
            {
                return _sendToMailCommand ?? (_sendToMailCommand = new MvxAsyncCommand(async () =>
                {
                    #region server result getter
                    async Task GetReportSendMailResult()
                    {
                        DateTime dateStart, dateEnd;

                        var isCorrectPeriodType = await CheckSelectedPeriod();
                        if (!isCorrectPeriodType) return;

                        // Placeholder values that the matching mode overwrites.
                        dateStart = dateEnd = DateTime.Today;
                        if (SelectedReportPeriodType.Type == ReportPeriodEnum.Month)
                        {
                            var checkResult = await CheckMonthPeriodTypeData();
                            if (!checkResult) return;
                            // Same month bounds as in ExecuteCommand (index 11 rolls to next
                            // January minus one second), but here the form dates are not updated.
                            dateStart = new DateTime(DateTime.Today.Year, SelectedMonthIndex.Value + 1, 1);
                            dateEnd =
                                new DateTime(
                                    SelectedMonthIndex.Value == 11 ? DateTime.Today.Year + 1 : DateTime.Today.Year,
                                    SelectedMonthIndex.Value == 11 ? 1 : SelectedMonthIndex.Value + 2, 1).AddSeconds(-1);
                        }

                        if (SelectedReportPeriodType.Type == ReportPeriodEnum.Period)
                        {
                            var isCorrectDatePeriodType = await CheckDatesPeriodTypeData();
                            if (!isCorrectDatePeriodType) return;
                            dateStart = SelectedDateFrom.Value.Date;
                            dateEnd = SelectedDateTo.Value.Date.AddHours(23).AddMinutes(59)
                                .AddSeconds(59);
                        }

                        var emailsResult = await CheckEmails(Email);
                        if (!emailsResult.OperationSucceeded)
                            return;

                        // Addresses come from the validated list, not from the raw Email string;
                        // the PDF-over-XLS rule is the same as for the download.
                        var msg = new GetPatientsReportToMailData
                        {
                            DateStart = DateConvertor.DateTimeInUtcMilliseconds(dateStart),
                            DateEnd = DateConvertor.DateTimeInUtcMilliseconds(dateEnd),
                            DepartmentIds = SelectedDepartments?.Select(x => x.Id).ToList(),
                            FileType = PdfSelected ? FileTypeEnum.Pdf : FileTypeEnum.Xls,
                            Emails = emailsResult.Result
                        };
                        await GetReportToMail(msg);
                    }
                    #endregion
                    // The whole mail flow, validation alerts included, runs under the busy
                    // indicator.
                    await ServerCommandWrapperService.ServerCommandWrapperWithBusy(async () =>
                    {
                        await GetReportSendMailResult();
                    });
                }));
            }
        }

        /// <summary>
        /// The settings are saved only when the mail request succeeds. A failure of any kind is
        /// shown as "no data for the period".
        /// </summary>
        private async Task GetReportToMail(GetPatientsReportToMailData patientsReportData)
        {
            // The outcome is not returned, so the command cannot tell success from failure; the
            // only feedback is the alert below.
            var result = await _reportsApiService.GetPatientsReportToMail(patientsReportData);

            if (!result.OperationSucceeded)
            {
                await AsyncAlertFromResources("NoDataForCurrentPeriodString");
                return;
            }

            SaveReportState();
        }
        #endregion
    }
}
