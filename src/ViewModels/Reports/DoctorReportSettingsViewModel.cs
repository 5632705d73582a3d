/*
 * Drives the settings screen for the doctor report: it loads the discounts and departments for the
 * current profile, fills a list of month names and restores the selections from the last
 * successful request. Two commands each validate the selections, turn either a chosen month or a
 * from/to range into start and end timestamps, and send a request built from the same fields.
 * ExecuteCommand downloads the file bytes, then saves them or opens them in a viewer.
 * SendToMailCommand asks the server to email the report. Only a successful request writes the
 * selections back through the shared report state service, so the next Initialize can restore
 * them.
 */
using welbeTra.Core.Common.Abstractions;
using welbeTra.Core.Common.Extensions;
using welbeTra.Core.Common.Models;
using welbeTra.Core.Common.Models.ViewModelParameters;
using welbeTra.Core.Common.Network.Rest.Enums;
using welbeTra.Core.Helpers;
using welbeTra.Core.PlatformAbstractions;
using welbeTra.Core.Resources;
using welbeTra.Core.Units.Discounts.DbViews;
using welbeTra.Core.Units.Discounts.Services.Abstractions;
using welbeTra.Core.Units.Departments.DbViews;
using welbeTra.Core.Units.Departments.Services.Abstractions;
using welbeTra.Core.Units.Profile.Abstractions;
using welbeTra.Core.Units.Reports.API.Abstractions;
using welbeTra.Core.Units.Reports.DTO;
using welbeTra.Core.Units.Reports.Enums;
using welbeTra.Core.Units.Reports.Models;
using welbeTra.Core.Units.Reports.Services.Abstractions;
using welbeTra.Core.ViewModels.Abstract;
using MvvmCross.Core.ViewModels;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace welbeTra.Core.ViewModels.Reports
{
    /// <summary>
    /// Settings view model for the doctor report; its bindable selections feed both the download
    /// path and the email path.
    /// </summary>
    public class DoctorReportSettingsViewModel : BaseViewModel
    {
        #region Properties
        public override string Title => GetText("DoctorReportTitle");
        private readonly IFilesFetchService _filesFetchService;
        private readonly IProfileService _profileService;
        private readonly ISaveFileService _saveFileService;
        private readonly IDiscountCacheService _discountCacheService;
        private readonly IDepartmentCacheService _departmentCacheService;
        /// <summary>
        /// Holds the persisted DoctorReportState; its ReportState is read once in the constructor,
        /// and SaveReportState assigns it and then calls SaveState.
        /// </summary>
        private readonly IReportStateService<DoctorReportState> _reportStateSaveService;
        private readonly IReportsApiService _reportsApiService;
        /// <summary>
        /// Snapshot of the last successful request; null until one has been saved, and both
        /// RecoverReportSavedState and SaveReportState guard against that.
        /// </summary>
        private DoctorReportState _doctorReportState;

        public DoctorReportState DoctorReportState
        {
            get { return _doctorReportState; }
            set { SetProperty(ref _doctorReportState, value); }
        }

        /// <summary>
        /// Index into MonthList, where 0 is the first month; the month branches add 1 to get the
        /// calendar month number.
        /// </summary>
        private int? _selectedMonthIndex;

        public int? SelectedMonthIndex
        {
            get { return _selectedMonthIndex; }
            set { SetProperty(ref _selectedMonthIndex, value); }
        }

        private List<string> _monthList;

        public List<string> MonthList
        {
            get { return _monthList; }
            set { SetProperty(ref _monthList, value); }
        }

        /// <summary>
        /// Comma-separated service codes; they are split and sent as ExcludeServiceCodes, so the
        /// listed services are left out of the report.
        /// </summary>
        private string _servicesString;

        public string ServicesString
        {
            get { return _servicesString; }
            set { SetProperty(ref _servicesString, value); }
        }

        private MvxCommand _editSelectedDateFromCommand;

        /// <summary>
        /// The two period choices: a free from/to range (Period) or a whole month of the current
        /// year (Month). Names are translated when the view model is built.
        /// </summary>
        private List<ReportPeriodType> _reportPeriodTypes = new List<ReportPeriodType>()
        {
            new ReportPeriodType { Name = Translator.GetText("PeriodTypeString"), Type = ReportPeriodEnum.Period },
            new ReportPeriodType { Name = Translator.GetText("MonthTypeString"), Type = ReportPeriodEnum.Month }
        };

        private ReportPeriodType _selectedReportPeriodType;

        public ReportPeriodType SelectedReportPeriodType
        {
            get { return _selectedReportPeriodType; }
            set
            {
                // A month report does not use the date pickers, so choosing Month closes both
                // calendars before the new value is stored.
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

        /// <summary>
        /// Simple or Full; GetReportFromServer and GetReportToMail use this to pick which server
        /// call to make.
        /// </summary>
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
        private ReportType _selectedReportType;

        public ReportType SelectedReportType
        {
            get { return _selectedReportType; }
            set { SetProperty(ref _selectedReportType, value); }
        }

        public List<ReportType> ReportTypes
        {
            get { return _reportTypes; }
            set => SetProperty(ref _reportTypes, value);
        }

        /// <summary>
        /// All discounts available for the report; the chosen ones are sent as ExcludeDiscountIds,
        /// not as a filter to include.
        /// </summary>
        private List<ReportDiscountView> _discounts;

        public List<ReportDiscountView> Discounts
        {
            get { return _discounts; }
            set { SetProperty(ref _discounts, value); }
        }

        private List<ReportDiscountView> _selectedDiscounts;

        public List<ReportDiscountView> SelectedDiscounts
        {
            get { return _selectedDiscounts; }
            set { SetProperty(ref _selectedDiscounts, value); }
        }

        /// <summary>
        /// Departments available for the report; the chosen ones become DepartmentIds and also form
        /// the start of the downloaded file name.
        /// </summary>
        private List<ReportDepartmentView> _deparmtnets;

        public List<ReportDepartmentView> Departments
        {
            get { return _deparmtnets; }
            set { SetProperty(ref _deparmtnets, value); }
        }

        private List<ReportDepartmentView> _selectedDepartments;

        public List<ReportDepartmentView> SelectedDepartments
        {
            get { return _selectedDepartments; }
            set { SetProperty(ref _selectedDepartments, value); }
        }

        private DateTime? _selectedDateFrom;

        public DateTime? SelectedDateFrom
        {
            get { return _selectedDateFrom; }
            set
            {
                SetProperty(ref _selectedDateFrom, value);
                // The display copy follows every assignment, including the dates the month branch
                // of ExecuteCommand writes back.
                DisplayDateFrom = value;
            }
        }

        private DateTime? _displayDateFrom;

        public DateTime? DisplayDateFrom
        {
            get { return _displayDateFrom; }
            set { SetProperty(ref _displayDateFrom, value); }
        }

        /// <summary>
        /// True while the "from" calendar is open; EditSelectedDateFromCommand keeps it from being
        /// open at the same time as the "to" calendar.
        /// </summary>
        private bool _showOpenCalendarFrom = false;

        public bool ShowOpenCalendarFrom
        {
            get { return _showOpenCalendarFrom; }
            set { SetProperty(ref _showOpenCalendarFrom, value); }
        }

        private MvxCommand _editSelectedDateToCommand;

        private DateTime? _selectedDateTo;

        public DateTime? SelectedDateTo
        {
            get { return _selectedDateTo; }
            set
            {
                SetProperty(ref _selectedDateTo, value);
                DisplayDateTo = value;
            }
        }

        private DateTime? _displayDateTo;

        public DateTime? DisplayDateTo
        {
            get { return _displayDateTo; }
            set { SetProperty(ref _displayDateTo, value); }
        }

        private bool _showOpenCalendarTo = false;

        public bool ShowOpenCalendarTo
        {
            get { return _showOpenCalendarTo; }
            set { SetProperty(ref _showOpenCalendarTo, value); }
        }

        /// <summary>
        /// PdfSelected and XlsSelected are separate flags; CheckReportInfo requires at least one of
        /// them, and when both are set the request uses PDF.
        /// </summary>
        private bool _pdfSelected;

        public bool PdfSelected
        {
            get { return _pdfSelected; }
            set { SetProperty(ref _pdfSelected, value); }
        }

        private bool _xlsSelected;

        public bool XlsSelected
        {
            get { return _xlsSelected; }
            set { SetProperty(ref _xlsSelected, value); }
        }

        /// <summary>
        /// Sent as Round in both request types; its meaning is left to the server.
        /// </summary>
        private int _roundTo;

        public int RoundTo
        {
            get { return _roundTo; }
            set { SetProperty(ref _roundTo, value); }
        }

        /// <summary>
        /// Sent as MinAmount in both request types.
        /// </summary>
        private double _minimalAmount = 0;

        public double MinimalAmount
        {
            get { return _minimalAmount; }
            set { SetProperty(ref _minimalAmount, value); }
        }

        /// <summary>
        /// Comma-separated recipient list; CheckEmails validates it and splits it before mailing.
        /// </summary>
        private string _email;

        public string Email
        {
            get { return _email; }
            set { SetProperty(ref _email, value); }
        }

        private MvxAsyncCommand _executeCommand;

        private MvxAsyncCommand _sendToMailCommand;
        #endregion

        #region Constructor
        public DoctorReportSettingsViewModel(
            IFilesFetchService filesFetchService,
            IProfileService profileService,
            ISaveFileService saveFileService,
            IDiscountCacheService discountCacheService,
            IDepartmentCacheService departmentCacheService,
            IReportStateService<DoctorReportState> reportStateSaveService,
            IReportsApiService reportsApiService)
        {
            _filesFetchService = filesFetchService;
            _profileService = profileService;
            _saveFileService = saveFileService;
            _discountCacheService = discountCacheService;
            _departmentCacheService = departmentCacheService;
            _reportStateSaveService = reportStateSaveService;
            _reportsApiService = reportsApiService;
            // May be null when nothing has been saved yet; the state is applied to the properties
            // later, in Initialize, once the lists it refers to have been loaded.
            _doctorReportState = _reportStateSaveService.ReportState;
        }
        #endregion

        #region Base view model implementation
        /// <summary>
        /// Loads the lists first and restores the state last, because RecoverReportSavedState
        /// filters Departments and Discounts by the saved ids and would find nothing without them.
        /// </summary>
        public override async Task Initialize()
        {
            await ServerCommandWrapperService.ServerCommandWrapperWithBusy(async () =>
            {
                // Both cache calls are limited to the departments listed in the user's profile.
                var userProfile = _profileService.Profile;

                //Get discounts
                Discounts = await _discountCacheService.GetDiscountsForReport(userProfile.DepartmentIds);

                //Get departments
                Departments = await _departmentCacheService.GetDepartmentsForReport(userProfile.DepartmentIds);

                //Fill months
                InitMonths();

                //Set selected period type
                SelectedReportPeriodType = ReportPeriodTypes.FirstOrDefault(x => x.Type == ReportPeriodEnum.Period);

                //Recover saved 
                RecoverReportSavedState();
            });
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Copies the saved snapshot into the bindable properties. Saved department and discount
        /// ids are matched against the freshly loaded lists, so ids that are no longer available
        /// are silently dropped. Report and period types are looked up by their Type in the current
        /// lists, so the selected items are the instances the pickers show.
        /// </summary>
        void RecoverReportSavedState()
        {
            if (_doctorReportState == null)
                return;

            // Assigned before SelectedReportPeriodType so that a restored Month period finds its
            // month index already in place.
            SelectedMonthIndex = _doctorReportState.SelectedMonthIndex;

            if (_doctorReportState.SelectedDepartmentIds != null)
                SelectedDepartments = Departments.Where(x => _doctorReportState.SelectedDepartmentIds.Contains(x.Id)).ToList();

            if (_doctorReportState.SelectedDiscountIds != null)
                SelectedDiscounts = Discounts.Where(x => _doctorReportState.SelectedDiscountIds.Contains(x.Id)).ToList();

            PdfSelected = _doctorReportState.PdfSelected;
            XlsSelected = _doctorReportState.XlsSelected;
            SelectedReportType = ReportTypes.FirstOrDefault(x => _doctorReportState.ReportType.Type == x.Type);
            // This overrides the Period default that Initialize set just before the call.
            SelectedReportPeriodType = ReportPeriodTypes.FirstOrDefault(x => x.Type == _doctorReportState.SelectedReportPeriodType.Type);
            SelectedDateFrom = _doctorReportState.DateFrom;
            SelectedDateTo = _doctorReportState.DateTo;
            ServicesString = _doctorReportState.ServicesString;
            MinimalAmount = _doctorReportState.MinimumAmount;
            RoundTo = _doctorReportState.RoundTo;
            Email = _doctorReportState.Emails;
        }

        /// <summary>
        /// Builds the month picker entries from the translator's culture.
        /// </summary>
        async void InitMonths()
        {
            var dfi = DateTimeFormatInfo.GetInstance(Translator.CultureInfo);
            if (dfi == null) return;

            // DateTimeFormatInfo.MonthNames has a 13th entry that is empty for 12-month calendars;
            // filtering out empty names leaves index 0 as January, which the month date arithmetic
            // depends on.
            var monthNames = dfi.MonthNames.Where(x => !String.IsNullOrEmpty(x)).Select(x => x.GetFirstUpperCase());

            MonthList = monthNames.ToList();
        }
        #endregion

        #region Commands
        /// <summary>
        /// Closes the "to" calendar and toggles the "from" one, so a tap on an open calendar closes
        /// it and at most one stays open.
        /// </summary>
        public ICommand EditSelectedDateFromCommand
            => _editSelectedDateFromCommand ?? (_editSelectedDateFromCommand = new MvxCommand(
                   async () =>
                   {
                       ShowOpenCalendarTo = false;
                       ShowOpenCalendarFrom = !ShowOpenCalendarFrom;
                   }));

        /// <summary>
        /// Mirror of EditSelectedDateFromCommand: it closes "from" and toggles "to".
        /// </summary>
        public ICommand EditSelectedDateToCommand
            => _editSelectedDateToCommand ?? (_editSelectedDateToCommand = new MvxCommand(
                   async () =>
                   {
                       ShowOpenCalendarFrom = false;
                       ShowOpenCalendarTo = !ShowOpenCalendarTo;
                   }));

        /// <summary>
        /// Downloads the report and then handles the bytes. The validation steps inside the wrapper
        /// return early, which leaves serverResult in its failed state, so nothing after the
        /// wrapper runs.
        /// </summary>
        public IMvxAsyncCommand ExecuteCommand =>
            _executeCommand ?? (_executeCommand = new MvxAsyncCommand(async () =>
            {
                // Starts as a failure so that any validation exit inside the wrapper skips saving
                // and opening the file.
                var serverResult = TryResult.Unsucceed<byte[]>();

                await ServerCommandWrapperService.ServerCommandWrapperWithBusy(async () =>
                {
                    //Check data
                    if(await CheckSelectedTypeAndPeriod())
                    {
                        var today = DateTime.Today;

                        // The defaults are replaced by one of the two period branches;
                        // CheckSelectedTypeAndPeriod has already ensured a period type is
                        // selected.
                        DateTime dateFrom = DateTime.Today, dateTo = DateTime.Today;

                        #region Dates
                        //Calculate dates for month report
                        if (SelectedReportPeriodType.Type == ReportPeriodEnum.Month)
                        {
                            // Checks that a month is chosen and then runs the shared department,
                            // service and file-type checks.
                            if (!await CheckMonthPeriodTypeData())
                                return;

                            // Month 1 of the current year plus the index. Index 2 gives the first
                            // day of month 3 at 00:00; the end is the first day of month 4 minus
                            // one second, the last second of month 3. Index 11 instead rolls over
                            // to January of the next year, because month 13 would be invalid.
                            dateFrom = new DateTime(today.Year, SelectedMonthIndex.Value + 1, 1);

                            //To block
                            dateTo = (SelectedMonthIndex.Value != 11 ? new DateTime(today.Year, SelectedMonthIndex.Value + 2, 1) : new DateTime(today.Year + 1, 1, 1)).AddSeconds(-1);

                            // The computed month bounds are written back into the date properties,
                            // so the file name built below shows the month's range.
                            SelectedDateFrom = dateFrom;
                            SelectedDateTo = dateTo;
                        }

                        //Calculate dates for period report
                        if (SelectedReportPeriodType.Type == ReportPeriodEnum.Period)
                        {
                            // Checks that both dates are set and in order, then runs the shared
                            // checks.
                            if (!await CheckDatesPeriodTypeData())
                                return;

                            // The start is taken at midnight and the end at 23:59:59 of its day,
                            // so both chosen days are fully included. From the 5th to the 7th
                            // covers the 5th at 00:00:00 through the 7th at 23:59:59.
                            dateFrom = SelectedDateFrom.Value.Date;
                            dateTo = SelectedDateTo.Value.Date.AddHours(23).AddMinutes(59).AddSeconds(59);
                        }
                        #endregion

                        //Split services string
                        List<string> services = ServicesString.SplitWithTrim(',');

                        // Local times are converted to UTC before being turned into millisecond
                        // timestamps for the request.
                        var doctorReportData = new GetDoctorReportData
                        {
                            DateStart = dateFrom.ToUniversalTime().DateTimeInUtcMilliseconds(),
                            DateEnd = dateTo.ToUniversalTime().DateTimeInUtcMilliseconds(),
                            DepartmentIds = SelectedDepartments?.Select(x => x.Id).ToList(),
                            ExcludeServiceCodes = services?.ToList(),
                            ExcludeDiscountIds = SelectedDiscounts?.Select(x => x.Id).ToList(),
                            FileType = PdfSelected ? FileTypeEnum.Pdf : FileTypeEnum.Xls,
                            Round = RoundTo,
                            MinAmount = MinimalAmount
                        };

                        // GetReportFromServer alerts the user on failure and saves the state on
                        // success.
                        serverResult = await GetReportFromServer(doctorReportData);
                    }
                });

                if (serverResult.OperationSucceeded)
                {
                    // File name pattern: the selected department names joined by ", ", then the
                    // range as dd.MM.yyyy - dd.MM.yyyy in parentheses, then the screen title.
                    string departments = String.Join(", ", SelectedDepartments.Select(x => x.Name));
                    var fileName = $"{departments} ({SelectedDateFrom:dd.MM.yyyy} - {SelectedDateTo:dd.MM.yyyy}) - {Title}";
                    if (PdfSelected)
                    {
                        // Asks whether to save or open the PDF; the answer decides between the two
                        // branches below.
                        var openPdfInApp = await UserInteractionService.ConfirmAsync(Translator.GetText("ReportsActionDialogText"), null, Translator.GetText("ReportsActionDialogSave"), Translator.GetText("ReportsActionDialogOpen"), true);

                        // A true result writes the bytes out via SaveFile as a PDF; false stores
                        // them in a temp file and opens the report viewer.
                        if (openPdfInApp)
                            _saveFileService.SaveFile(serverResult.Result, FileTypeEnum.Pdf, fileName);
                        else
                        {
                            string filePath = null;

                            // The viewer gets a file path rather than the bytes, so the report is
                            // written to a temp file first.
                            var savePath = await _saveFileService.SaveTempFile(serverResult.Result);
                            filePath = savePath;

                            // Passes the temp path and the display file name to
                            // ReportViewViewModel.
                            await NavigationService.Navigate<ReportViewViewModel, ViewModelParameter>(new ViewModelParameter(new OpenReportToViewParameter(filePath, fileName)));

                            filePath = null;
                        }
                    }
                    else
                        _saveFileService.SaveFile(serverResult.Result, FileTypeEnum.Xls, fileName);
                }
            },
            () => true));

        /// <summary>
        /// Same validation and date arithmetic as ExecuteCommand, but the request asks the server
        /// to email the report instead of returning the file. The month branch does not write the
        /// computed dates back into the date properties.
        /// </summary>
        public IMvxAsyncCommand SendToMailCommand =>
            _sendToMailCommand ?? (_sendToMailCommand = new MvxAsyncCommand(async () =>
            {
                await ServerCommandWrapperService.ServerCommandWrapperWithBusy(async () =>
                {
                    //Check data
                    if (await CheckSelectedTypeAndPeriod())
                    {
                        var today = DateTime.Today;

                        DateTime dateFrom = DateTime.Today, dateTo = DateTime.Today;

                        #region Dates
                        //Calculate dates for month report
                        if (SelectedReportPeriodType.Type == ReportPeriodEnum.Month)
                        {
                            // A failed check returns from the wrapper delegate, so no email
                            // request is sent.
                            if (!await CheckMonthPeriodTypeData())
                                return;

                            // Same month bounds as in ExecuteCommand: the first second through the
                            // last second of month index + 1 in the current year.
                            dateFrom = new DateTime(today.Year, SelectedMonthIndex.Value + 1, 1);

                            //To block
                            dateTo = (SelectedMonthIndex.Value != 11 ? new DateTime(today.Year, SelectedMonthIndex.Value + 2, 1) : new DateTime(today.Year + 1, 1, 1)).AddSeconds(-1);
                        }

                        //Calculate dates for period report
                        if (SelectedReportPeriodType.Type == ReportPeriodEnum.Period)
                        {
                            if (!await CheckDatesPeriodTypeData())
                                return;

                            // Whole-day bounds as in ExecuteCommand, from midnight of the start
                            // date to 23:59:59 of the end date.
                            dateFrom = SelectedDateFrom.Value.Date;
                            dateTo = SelectedDateTo.Value.Date.AddHours(23).AddMinutes(59).AddSeconds(59);
                        }
                        #endregion

                        //Split services string
                        List<string> services = ServicesString.SplitWithTrim(',');

                        // The recipient list is validated only after the dates and report checks
                        // pass; on failure CheckEmails has already shown an alert.
                        var doctorReportData = await CheckEmails(Email);

                        if (doctorReportData.OperationSucceeded)
                        {
                            // Carries the same fields as the download request plus the validated
                            // address list; the timestamps are built from the local DateTime
                            // values without a ToUniversalTime call.
                            GetDoctorReportToMailData doctorReport = new GetDoctorReportToMailData
                            {
                                DateStart = dateFrom.DateTimeInUtcMilliseconds(),
                                DateEnd = dateTo.DateTimeInUtcMilliseconds(),
                                DepartmentIds = SelectedDepartments?.Select(x => x.Id).ToList(),
                                ExcludeServiceCodes = services?.ToList(),
                                ExcludeDiscountIds = SelectedDiscounts?.Select(x => x.Id).ToList(),
                                FileType = PdfSelected ? FileTypeEnum.Pdf : FileTypeEnum.Xls,
                                Round = RoundTo,
                                MinAmount = MinimalAmount,
                                Emails = doctorReportData.Result
                            };

                            // Shows an alert on failure and saves the state on success.
                            await GetReportToMail(doctorReport);
                        }
                    }
                });
            },
            () => true));
        #endregion

        #region Service methods
        /// <summary>
        /// Sends the mail request to the endpoint for the selected report type. The two if blocks
        /// are exclusive through the Type value, and operationStatus stays false if neither type
        /// matches, which leads to the no-data alert.
        /// </summary>
        async Task GetReportToMail(GetDoctorReportToMailData doctorReportData)
        {
            bool operationStatus = false;

            if (SelectedReportType.Type == ReportTypeEnum.Simple)
            {
                var mailResult = await _reportsApiService.GetDoctorSimpleReportToMail(doctorReportData);

                operationStatus = mailResult.OperationSucceeded;
            }

            if (SelectedReportType.Type == ReportTypeEnum.Full)
            {
                var mailResult = await _reportsApiService.GetDoctorReportToMail(doctorReportData);

                operationStatus = mailResult.OperationSucceeded;
            }

            // Every failure, whatever its cause, is reported with the same no-data message.
            if(!operationStatus)
                await AsyncAlertFromResources("NoDataForCurrentPeriodString");
            else
                SaveReportState();
        }

        /// <summary>
        /// Returns the trimmed addresses on success. Each failure path shows its own alert and
        /// returns a failed result with no list.
        /// </summary>
        async Task<TryResult<List<string>>> CheckEmails(string emailsString)
        {
            // An empty or null string fails before splitting, with the same prompt as an empty
            // split result.
            if (String.IsNullOrEmpty(emailsString))
            {
                await AsyncAlertFromResources("PleaseEnterEmail");
                return TryResult.Unsucceed<List<string>>();
            }

            // Covers input such as only commas or spaces, which passes the first check but may
            // split into nothing.
            var emails = emailsString.SplitWithTrim(',');

            if (emails == null || !emails.Any())
            {
                await AsyncAlertFromResources("PleaseEnterEmail");
                return TryResult.Unsucceed<List<string>>();
            }

            // Stops at the first invalid address and names it in the alert, so only one bad
            // address is reported at a time.
            foreach(var email in emails)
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
        /// Validation for a Period report: both dates must be present, the end must not come before
        /// the start, and then the shared report checks must pass.
        /// </summary>
        async Task<bool> CheckDatesPeriodTypeData()
        {
            if(!SelectedDateFrom.HasValue || !SelectedDateTo.HasValue)
            {
                await AsyncAlertFromResources("SelectPeriodDatesString");
                return false;
            }

            // Dates that are equal pass, which gives a single-day report once the end is extended
            // to 23:59:59.
            if(SelectedDateTo.Value < SelectedDateFrom.Value)
            {
                await AsyncAlertFromResources("WrongPeriodDataString");
                return false;
            }

            var checkResult = await CheckReportInfo();
            if (!checkResult)
                return false;

            return true;
        }

        /// <summary>
        /// Validation for a Month report: a month must be chosen, then the shared report checks
        /// run.
        /// </summary>
        async Task<bool> CheckMonthPeriodTypeData()
        {
            if(!SelectedMonthIndex.HasValue)
            {
                await AsyncAlertFromResources("SelectMonthString");
                return false;
            }

            var checkResult = await CheckReportInfo();
            if (!checkResult)
                return false;

            return true;
        }

        /// <summary>
        /// First check run by both commands; the later code reads SelectedReportType.Type and
        /// SelectedReportPeriodType.Type and needs both set.
        /// </summary>
        async Task<bool> CheckSelectedTypeAndPeriod()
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

        /// <summary>
        /// Fetches the report bytes through the files fetch service, using the simple or full
        /// method according to SelectedReportType.
        /// </summary>
        async Task<TryResult<byte[]>> GetReportFromServer(GetDoctorReportData doctorReportData)
        {
            bool operationStatus = false;
            // Replaced by the branch that matches; the Result?. access means a successful call
            // with no Result object still yields null bytes.
            byte[] report = { };

            if (SelectedReportType.Type == ReportTypeEnum.Simple)
            {
                var simpleReportResult = await _filesFetchService.AttemptGetSimpleDoctorReportFromServer(doctorReportData);

                operationStatus = simpleReportResult.OperationSucceeded;
                report = simpleReportResult.Result?.Report;
            }

            if (SelectedReportType.Type == ReportTypeEnum.Full)
            {
                var fullReportResult = await _filesFetchService.AttemptGetDoctorReportFromServer(doctorReportData);

                operationStatus = fullReportResult.OperationSucceeded;
                report = fullReportResult.Result?.Report;
            }

            // A failed fetch alerts and returns early, so the state is saved only after a report
            // has actually been produced.
            if (!operationStatus)
            {
                await AsyncAlertFromResources("NoDataForCurrentPeriodString");
                return TryResult.Unsucceed<byte[]>();
            }

            // Saving here, before the file is handled, means the selections persist even if the
            // user cancels viewing.
            SaveReportState();

            return TryResult.Create(true, report);
        }

        /// <summary>
        /// Copies every bindable selection into the snapshot and persists it. Discounts and
        /// departments are stored as ids, which RecoverReportSavedState resolves against the lists
        /// loaded next time.
        /// </summary>
        void SaveReportState()
        {
            // Creates the snapshot on first save, when nothing was loaded in the constructor.
            if (_doctorReportState == null)
                _doctorReportState = new DoctorReportState();

            _doctorReportState.SelectedMonthIndex = SelectedMonthIndex;
            _doctorReportState.ReportType = SelectedReportType;
            _doctorReportState.DateFrom = SelectedDateFrom;
            _doctorReportState.DateTo = SelectedDateTo;
            _doctorReportState.SelectedReportPeriodType = SelectedReportPeriodType;
            _doctorReportState.PdfSelected = PdfSelected;
            _doctorReportState.XlsSelected = XlsSelected;
            _doctorReportState.ServicesString = ServicesString;
            _doctorReportState.SelectedDiscountIds = SelectedDiscounts?.Select(x => x.Id).ToList();
            _doctorReportState.SelectedDepartmentIds = SelectedDepartments?.Select(x => x.Id).ToList();
            _doctorReportState.MinimumAmount = MinimalAmount;
            _doctorReportState.RoundTo = RoundTo;
            _doctorReportState.Emails = Email;

            // The service's state is assigned before SaveState, so the save writes this snapshot.
            _reportStateSaveService.ReportState = _doctorReportState;
            _reportStateSaveService.SaveState();
        }

        /// <summary>
        /// Checks shared by both period types, in this order: at least one department, then an
        /// optional confirmation when no services are excluded, then at least one file type.
        /// </summary>
        async Task<bool> CheckReportInfo()
        {
            // A null or empty selection both fail; at least one department is required.
            if(SelectedDepartments == null || !SelectedDepartments.Any())
            {
                await AsyncAlertFromResources("SelectDepartmentString");
                return false;
            }

            if (string.IsNullOrEmpty(ServicesString))
            {
                // Empty services are allowed only after confirmation. A false result from
                // ConfirmAsync makes confirmUserChoise true and stops the request; otherwise the
                // report proceeds with no excluded service codes.
                var confirmUserChoise = string.IsNullOrEmpty(ServicesString) && !await UserInteractionService.ConfirmAsync(GetText("NoServiceInfoInputedConfirmString"));
                if (confirmUserChoise)
                    return false;
            }

            // Checked last, so the user may answer the services prompt before learning that no
            // format is selected.
            if(!PdfSelected && !XlsSelected)
            {
                await AsyncAlertFromResources("NoFileTypeSelected");
                return false;
            }

            return true;
        }
        #endregion
    }
}
