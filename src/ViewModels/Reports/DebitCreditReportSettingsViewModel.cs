/*
 * Backs the debit/credit report settings screen, holding the user's choice of report type, period
 * (a date range or a month of the current year), departments, file format and mail addresses.
 * Initialize loads the profile's departments and the month names, defaults to the date-range
 * period, then restores the last saved choices. ExecuteCommand and SendToMailCommand run the same
 * validation chain, turn the choices into a start and end time, and call the report operation
 * service. On success they save the choices through the state service. The file command then saves
 * or opens the returned file, while the mail command first checks a comma-separated address list.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using welbeTra.Core.Common.Extensions;
using welbeTra.Core.Common.Models;
using welbeTra.Core.Resources;
using welbeTra.Core.Units.Departments.DbViews;
using welbeTra.Core.Units.Departments.Services.Abstractions;
using welbeTra.Core.Units.Profile.Abstractions;
using welbeTra.Core.Units.Reports.Models;
using welbeTra.Core.Units.Reports.Services.Abstractions;
using welbeTra.Core.ViewModels.Abstract;
using MvvmCross.Core.ViewModels;
using ReportPeriodEnum = welbeTra.Core.Units.Reports.Enums.ReportPeriodEnum;
using welbeTra.Core.Common.Models.ViewModelParameters;
using welbeTra.Core.PlatformAbstractions;
using welbeTra.Core.Units.Reports.Enums;

namespace welbeTra.Core.ViewModels.Reports
{
    public class DebitCreditReportSettingsViewModel : BaseViewModel
    {
        /// <summary>
        /// Holds the persisted settings: the constructor reads its ReportState once, and
        /// SaveReportState writes it back after each successful report.
        /// </summary>
        private readonly IReportStateService<DebitCreditReportState> _reportStateService;
        private readonly IProfileService _profileService;
        private readonly IDepartmentCacheService _departmentCacheService;
        private readonly IMoneyTransferReportOperationService _moneyTransferReportOperationService;
        private readonly ISaveFileService _saveFileService;

        public override string Title => GetText("DebitCreditReport");

        /// <summary>
        /// Zero-based index into MonthList, so 0 is January; the commands add 1 to get the calendar
        /// month number.
        /// </summary>
        private int? _selectedMonthIndex;
        public int? SelectedMonthIndex { get => _selectedMonthIndex; set => SetProperty(ref _selectedMonthIndex, value); }

        private List<string> _monthList;
        public List<string> MonthList
        {
            get => _monthList;
            set => SetProperty(ref _monthList, value);
        }

        /// <summary>
        /// Toggles the start-date calendar and closes the end-date one, so at most one calendar is
        /// open after either command runs.
        /// </summary>
        private MvxCommand _editSelectedDateFromCommand;
        public ICommand EditSelectedDateFromCommand
        {
            get
            {
                return _editSelectedDateFromCommand
                       ?? (_editSelectedDateFromCommand = new MvxCommand(async () =>
                       {
                           ShowOpenCalendarTo = false;
                           ShowOpenCalendarFrom = !ShowOpenCalendarFrom;
                       }));
            }
        }

        private ReportPeriodType _selectedReportPeriodType;
        public ReportPeriodType SelectedReportPeriodType
        {
            get => _selectedReportPeriodType;
            set
            {
                // Choosing Month hides both date calendars, since that period type works from
                // SelectedMonthIndex. The null check lets the selection be cleared without an
                // exception.
                if(value != null && value.Type == ReportPeriodEnum.Month)
                {
                    ShowOpenCalendarFrom = false;
                    ShowOpenCalendarTo = false;
                }
                SetProperty(ref _selectedReportPeriodType, value);
            }
        }

        /// <summary>
        /// Two period types whose names are read from Translator when the view model is built;
        /// Initialize selects the Period entry by its Type.
        /// </summary>
        private List<ReportPeriodType> _reportPeriodTypes = new List<ReportPeriodType>() { new ReportPeriodType() { Name = Translator.GetText("PeriodTypeString"), Type = ReportPeriodEnum.Period}, new ReportPeriodType() { Name = Translator.GetText("MonthTypeString"), Type = ReportPeriodEnum.Month }};

        public List<ReportPeriodType> ReportPeriodTypes
        {
            get => _reportPeriodTypes;
            set => SetProperty(ref _reportPeriodTypes, value);
        }

        private DebitCreditReportType _selectedReportType;
        public DebitCreditReportType SelectedReportType
        {
            get => _selectedReportType;
            set => SetProperty(ref _selectedReportType, value);
        }

        /// <summary>
        /// Three report types. CheckReportInfo requires departments for every type except Company.
        /// </summary>
        private List<DebitCreditReportType> _reportTypes = new List<DebitCreditReportType>() {
            new DebitCreditReportType() {Type = welbeTra.Core.Units.Reports.Enums.DebitCreditReportTypeEnum.Company,  Name = Translator.GetText("ByCompanyString"), },
            new DebitCreditReportType() {Type = welbeTra.Core.Units.Reports.Enums.DebitCreditReportTypeEnum.DepartmentsSimple, Name = Translator.GetText("ByDepartmentsString"), },
            new DebitCreditReportType() {Type = welbeTra.Core.Units.Reports.Enums.DebitCreditReportTypeEnum.DepartmentsFull, Name = Translator.GetText("ByDepartmentsDetailedString"), } };

        public List<DebitCreditReportType> ReportTypes
        {
            get => _reportTypes;
            set => SetProperty(ref _reportTypes, value);
        }

        private List<ReportDepartmentView> _deparmtnets;
        public List<ReportDepartmentView> Departments
        {
            get => _deparmtnets;
            set => SetProperty(ref _deparmtnets, value);
        }

        /// <summary>
        /// Null means no department is chosen. A null list reaches the service as a null id list,
        /// and the file name then uses "Company".
        /// </summary>
        private List<ReportDepartmentView> _selectedDepartments;
        public List<ReportDepartmentView> SelectedDepartments
        {
            get => _selectedDepartments;
            set => SetProperty(ref _selectedDepartments, value);
        }

        /// <summary>
        /// SaveReportState updates the backing field directly, so creating a new state there raises
        /// no change notification for this property.
        /// </summary>
        private DebitCreditReportState _reportState;
        public DebitCreditReportState ReportState
        {
            get => _reportState;
            set => SetProperty(ref _reportState, value);
        }

        private DateTime? _selectedDateFrom;
        public DateTime? SelectedDateFrom
        {
            get => _selectedDateFrom;
            set
            {
                // Every assignment is mirrored into DisplayDateFrom, including the month dates
                // ExecuteCommand writes back, so the shown date follows the selection.
                SetProperty(ref _selectedDateFrom, value);
                DisplayDateFrom = value;
            }
        }

        private DateTime? _displayDateFrom;
        /// <summary>
        /// Kept separate from SelectedDateFrom so a binding can change the shown date without
        /// changing the selection; the opposite direction is always copied.
        /// </summary>
        public DateTime? DisplayDateFrom
        {
            get => _displayDateFrom;
            set => SetProperty(ref _displayDateFrom, value);
        }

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
                return _editSelectedDateToCommand
                       ?? (_editSelectedDateToCommand = new MvxCommand(async () =>
                       {
                           // Opens or closes the end-date calendar and closes the start-date one
                           // first.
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
                // Mirrors into DisplayDateTo in the same way as SelectedDateFrom does.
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
        /// PdfSelected and XlsSelected are independent flags. CheckReportInfo needs at least one,
        /// and Xls wins when both are set.
        /// </summary>
        private bool _pdfSelected;
        public bool PdfSelected { get => _pdfSelected; set => SetProperty(ref _pdfSelected, value); }

        private bool _xlsSelected;
        public bool XlsSelected { get => _xlsSelected; set => SetProperty(ref _xlsSelected, value); }

        private string _email;
        /// <summary>
        /// Comma-separated address list that CheckEmails splits and validates for the mail command.
        /// </summary>
        public string Email { get => _email; set => SetProperty(ref _email, value); }

        private MvxAsyncCommand _executeCommand;
        public IMvxAsyncCommand ExecuteCommand
        {
            get
            {
                return _executeCommand ?? (_executeCommand = new MvxAsyncCommand(async () =>
                {
                    // Starts as a failed result and is replaced by the service reply inside the
                    // busy wrapper.
                    var serverResult = TryResult.Unsucceed<ReportResult>();
                    // Each early return inside this lambda leaves only the lambda, after the
                    // validator has already shown its alert.
                    await ServerCommandWrapperService.ServerCommandWrapperWithBusy(async () =>
                    {
                        if (!(await CheckSelectedTypeAndPeriod()))
                            return;

                        // Placeholders; whichever period branch matches overwrites both.
                        var currentPeriodFrom = DateTime.Today;
                        var currentPeriodTo = DateTime.Today;
                        
                        if (SelectedReportPeriodType.Type == ReportPeriodEnum.Month)
                        {
                            if (!await CheckMonthPeriodTypeData())
                                return;

                            // Month range in local time for the current year. Index 1 gives 1 Feb
                            // to 1 Mar minus one second, which is the end of 28 or 29 Feb. Index
                            // 11 rolls the end into 1 Jan of next year, so the end is 31 Dec
                            // 23:59:59.
                            currentPeriodFrom = new DateTime(DateTime.Today.Year, SelectedMonthIndex.Value + 1, 1);
                            currentPeriodTo = new DateTime(
                                SelectedMonthIndex.Value != 11 ? DateTime.Today.Year : DateTime.Today.Year + 1,
                                SelectedMonthIndex.Value == 11 ? 1 : SelectedMonthIndex.Value + 2, 1);
                            currentPeriodTo = currentPeriodTo.AddSeconds(-1);

                            // Writes the month bounds back so the file name and the saved state
                            // show the dates actually reported.
                            SelectedDateFrom = currentPeriodFrom;
                            SelectedDateTo = currentPeriodTo;
                        }

                        if (SelectedReportPeriodType.Type == ReportPeriodEnum.Period)
                        {
                            if (!await CheckDatesPeriodTypeData())
                                return;

                            // The start is local midnight converted to UTC. The end is the chosen
                            // day's local midnight in UTC plus 23:59:59. For example, at UTC+3 an
                            // end of 10 Mar becomes 9 Mar 21:00 UTC, then 10 Mar 20:59:59 UTC, the
                            // last local second of that day.
                            currentPeriodFrom = SelectedDateFrom.Value.Date.ToUniversalTime();

                            currentPeriodTo = SelectedDateTo.Value.Date.ToUniversalTime();
                            currentPeriodTo = currentPeriodTo.AddHours(23);
                            currentPeriodTo = currentPeriodTo.AddMinutes(59);
                            currentPeriodTo = currentPeriodTo.AddSeconds(59);
                        }

                        // Xls takes precedence when both formats are ticked.
                        var fileType = XlsSelected ? FileTypeEnum.Xls : FileTypeEnum.Pdf;
                        
                        // Departments are sent as their ids, or as null when none are selected.
                        serverResult = await _moneyTransferReportOperationService
                            .GetReportToFile(currentPeriodFrom, currentPeriodTo, SelectedReportType.Type,
                                SelectedDepartments?.Select(x => x.Id).ToList(), fileType);
                        
                        // On failure the no-data message is shown, as on the mail path (the file
                        // path carries no error message), and nothing is saved or written.
                        if (!serverResult.OperationSucceeded)
                        {
                            await AsyncAlertFromResources("NoDataForCurrentPeriodString");
                            return;
                        }

                        // Choices are persisted only after the server returned a report.
                        SaveReportState();

                        // Lists the selected department names, joined by commas, for the file
                        // name.
                        var reportSubject = SelectedDepartments != null
                            ? string.Join(", ", SelectedDepartments.Select(x => x.Name))
                            : "Company";
                        // The name uses the local SelectedDateFrom/To rather than the UTC bounds,
                        // e.g. "Title - Sales, HR (01.03.2024 - 10.03.2024)".
                        var fileName = string.Format("{0} - {1} ({2:dd.MM.yyyy} - {3:dd.MM.yyyy})", Title, reportSubject, SelectedDateFrom, SelectedDateTo);

                        if (fileType == FileTypeEnum.Pdf)
                        {
                            // A true answer means the save button was pressed, and false means
                            // open.
                            var saveSelected = await UserInteractionService.ConfirmAsync(
                                Translator.GetText("ReportsActionDialogText"), null,
                                Translator.GetText("ReportsActionDialogSave"),
                                Translator.GetText("ReportsActionDialogOpen"), true);

                            if (saveSelected)
                            {
                                _saveFileService.SaveFile(serverResult.Result.File, FileTypeEnum.Pdf, fileName);
                            }
                            else
                            {
                                // Opening writes the bytes to a temporary file and shows it in
                                // ReportViewViewModel under the built file name.
                                var tempFilePath = await _saveFileService.SaveTempFile(serverResult.Result.File);
                                await NavigationService.Navigate<ReportViewViewModel, ViewModelParameter>(
                                    new ViewModelParameter(new OpenReportToViewParameter(tempFilePath, fileName)));
                            }
                        }
                        else
                        {
                            // Xls reports are never offered for viewing and are saved straight
                            // away.
                            _saveFileService.SaveFile(serverResult.Result.File, fileType, fileName);
                        }
                    });
                }));
            }
        }

        /// <summary>
        /// Follows the same checks and period maths as ExecuteCommand. In the month case the
        /// computed dates are not written back to SelectedDateFrom/To, so the saved state keeps the
        /// previous dates.
        /// </summary>
        public IMvxAsyncCommand SendToMailCommand
        {
            get
            {
                return _sendToMailCommand ?? (_sendToMailCommand = new MvxAsyncCommand(async () =>
                {
                    await ServerCommandWrapperService.ServerCommandWrapperWithBusy(async () =>
                    {
                        if (!(await CheckSelectedTypeAndPeriod()))
                            return;

                        var currentPeriodFrom = DateTime.Today;
                        var currentPeriodTo = DateTime.Today;

                        if (SelectedReportPeriodType.Type == ReportPeriodEnum.Month)
                        {
                            if (!await CheckMonthPeriodTypeData())
                                return;

                            currentPeriodFrom = new DateTime(DateTime.Today.Year, SelectedMonthIndex.Value + 1, 1);
                            currentPeriodTo = new DateTime(
                                SelectedMonthIndex.Value != 11 ? DateTime.Today.Year : DateTime.Today.Year + 1,
                                SelectedMonthIndex.Value == 11 ? 1 : SelectedMonthIndex.Value + 2, 1);
                            currentPeriodTo = currentPeriodTo.AddSeconds(-1);
                        }

                        if (SelectedReportPeriodType.Type == ReportPeriodEnum.Period)
                        {
                            if (!await CheckDatesPeriodTypeData())
                                return;

                            currentPeriodFrom = SelectedDateFrom.Value.Date.ToUniversalTime();

                            // Same end-of-day result as the file path: the day's midnight
                            // converted to UTC plus 23:59:59.
                            currentPeriodTo = SelectedDateTo.Value.Date;
                            currentPeriodTo = currentPeriodTo.ToUniversalTime();
                            currentPeriodTo = currentPeriodTo.AddHours(23);
                            currentPeriodTo = currentPeriodTo.AddMinutes(59);
                            currentPeriodTo = currentPeriodTo.AddSeconds(59);
                        }

                        // Addresses are checked after the period checks, so period errors are
                        // reported first.
                        var emails = await CheckEmails(Email);
                        if (!emails.OperationSucceeded)
                            return;

                        var fileType = XlsSelected ? FileTypeEnum.Xls : FileTypeEnum.Pdf;

                        var serverResult = await _moneyTransferReportOperationService
                            .GetReportToMail(currentPeriodFrom, currentPeriodTo, SelectedReportType.Type,
                                SelectedDepartments?.Select(x => x.Id).ToList(), fileType, emails.Result);
                        
                            // On failure the no-data alert is shown and the choices are not saved.
                            if (!serverResult.OperationSucceeded)
                            {
                                await AsyncAlertFromResources("NoDataForCurrentPeriodString");
                                return;
                            }

                        // Saves the choices, including the address list as typed, only after the
                        // server accepted the request.
                        SaveReportState();
                    });
               }));
            }
        }

        private MvxAsyncCommand _sendToMailCommand;

        /// <summary>
        /// Only stores the saved state here; RecoverReportSavedState applies it in Initialize once
        /// the departments are loaded.
        /// </summary>
        public DebitCreditReportSettingsViewModel(IReportStateService<DebitCreditReportState> reportStateService, IProfileService profileService, IDepartmentCacheService departmentCacheService, IMoneyTransferReportOperationService moneyTransferReportOperationService, ISaveFileService saveFileService)
        {
            _reportStateService = reportStateService;
            _profileService = profileService;
            _departmentCacheService = departmentCacheService;
            _moneyTransferReportOperationService = moneyTransferReportOperationService;
            _saveFileService = saveFileService;

            ReportState = _reportStateService.ReportState;
        }

        public override async Task Initialize()
        {
            // Order matters: departments must be loaded before the saved department ids are
            // matched, and the default period type is set first so that a saved type overrides it.
            await ServerCommandWrapperService.ServerCommandWrapperWithBusy(async () =>
            {
                var departments = await _departmentCacheService.GetDepartmentsForReport(_profileService.Profile.DepartmentIds);

                Departments = departments;

                InitMonths();

                SelectedReportPeriodType = ReportPeriodTypes.FirstOrDefault(x => x.Type == ReportPeriodEnum.Period);

                RecoverReportSavedState();
            });
        }

        /// <summary>
        /// Does nothing when no state was saved. Report and period types are matched by their Type
        /// so the selection is the list's own instance. Saved department ids missing from the
        /// loaded Departments are dropped.
        /// </summary>
        private void RecoverReportSavedState()
        {
            if (_reportState == null)
                return;

            SelectedMonthIndex = _reportState.SelectedMonthIndex;
            if (_reportState.SelectedDepartmentIds != null)
                SelectedDepartments = Departments.Where(x => _reportState.SelectedDepartmentIds.Contains(x.Id)).ToList();
            PdfSelected = _reportState.PdfSelected;
            XlsSelected = _reportState.XlsSelected;
            SelectedReportType = ReportTypes.FirstOrDefault(x => _reportState.DebitCreditReportType.Type == x.Type);
            SelectedReportPeriodType = ReportPeriodTypes.FirstOrDefault(x =>
                x.Type == _reportState.SelectedReportPeriodType.Type);
            SelectedDateFrom = _reportState.DateFrom;
            SelectedDateTo = _reportState.DateTo;
            Email = _reportState.Email;
        }

        /// <summary>
        /// MonthNames has a thirteenth entry that is empty in twelve-month calendars; filtering
        /// empty names keeps indexes 0–11 aligned with January–December.
        /// </summary>
        private async void InitMonths()
        {
            var dateFormat = DateTimeFormatInfo.GetInstance(Translator.CultureInfo);
            if (dateFormat == null)
                return;

            var monthNames = dateFormat.MonthNames.Where(x => !string.IsNullOrEmpty(x)).Select(x => x.GetFirstUpperCase());

            MonthList = monthNames.ToList();
        }

        /// <summary>
        /// Creates the state on first use, copies every current choice into it, and hands it to the
        /// service, which then persists it.
        /// </summary>
        private void SaveReportState()
        {
            if (_reportState == null)
                _reportState = new DebitCreditReportState();

            _reportState.SelectedMonthIndex = SelectedMonthIndex;
            _reportState.DateFrom = SelectedDateFrom;
            _reportState.DateTo = SelectedDateTo;
            _reportState.SelectedReportPeriodType = SelectedReportPeriodType;
            _reportState.PdfSelected = PdfSelected;
            _reportState.XlsSelected = XlsSelected;
            _reportState.SelectedDepartmentIds = SelectedDepartments?.Select(x => x.Id).ToList();
            _reportState.Email = Email;
            _reportState.DebitCreditReportType = SelectedReportType;

            _reportStateService.ReportState = _reportState;
            _reportStateService.SaveState();
        }

        /// <summary>
        /// Non-Company reports need at least one selected department, and a file format must be
        /// ticked. Each failure shows its own alert and returns false.
        /// </summary>
        private async Task<bool> CheckReportInfo()
        {
            if (SelectedReportType.Type != welbeTra.Core.Units.Reports.Enums.DebitCreditReportTypeEnum.Company &&
                (SelectedDepartments == null || !SelectedDepartments.Any()))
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
        /// Fails with the enter-email alert when the text is null or empty, or when splitting
        /// yields no entries. At the first invalid address it shows an alert that names that
        /// address. Otherwise it returns the split list.
        /// </summary>
        private async Task<TryResult<List<string>>> CheckEmails(string emailsString)
        {
            if (string.IsNullOrEmpty(emailsString))
            {
                await AsyncAlertFromResources("PleaseEnterEmail");
                return TryResult.Unsucceed<List<string>>();
            }

            var emailsSplitted = emailsString.SplitWithTrim(',');
            if (emailsSplitted == null || !emailsSplitted.Any())
            {
                await AsyncAlertFromResources("PleaseEnterEmail");
                return TryResult.Unsucceed<List<string>>();
            }
            
            //email validity check
            foreach (var email in emailsSplitted)
            {
                if (!email.IsValidEmail())
                {
                    await AsyncAlertFromResources(string.Format(Translator.GetText("EmailNotValidString"), email));
                    return TryResult.Unsucceed<List<string>>();
                }
            }

            return TryResult.Create(true, emailsSplitted);
        }

        /// <summary>
        /// Both dates are required, and the end may equal the start (a one-day report) but not
        /// precede it; then the shared report checks run.
        /// </summary>
        private async Task<bool> CheckDatesPeriodTypeData()
        {
            if (SelectedDateFrom == null || SelectedDateTo == null)
            {
                await AsyncAlertFromResources("SelectPeriodDatesString");
                return false;
            }

            if (SelectedDateTo.Value < SelectedDateFrom.Value)
            {
                await AsyncAlertFromResources("WrongPeriodDataString");
                return false;
            }

            var isReportInfoValid = await CheckReportInfo();
            if (!isReportInfoValid)
                return false;

            return true;
        }

        /// <summary>
        /// A month must be chosen before the shared report checks run.
        /// </summary>
        private async Task<bool> CheckMonthPeriodTypeData()
        {
            if (SelectedMonthIndex == null)
            {
                await AsyncAlertFromResources("SelectMonthString");
                return false;
            }

            var isReportInfoValid = await CheckReportInfo();
            if (!isReportInfoValid)
                return false;

            return true;
        }

        /// <summary>
        /// Runs first in both commands because the later branches read SelectedReportType.Type and
        /// SelectedReportPeriodType.Type.
        /// </summary>
        private async Task<bool> CheckSelectedTypeAndPeriod()
        {
            if (SelectedReportType == null)
            {
                await AsyncAlertFromResources("SelectReportTypeString");
                return false;
            }
            if (SelectedReportPeriodType == null)
            {
                await AsyncAlertFromResources("SelectReportPeriodTypeString");
                return false;
            }

            return true;
        }
    }
}
