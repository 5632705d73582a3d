/*
 * Collects the settings for a departmental order report: period mode (a calendar month or a
 * from/to date range), report type (simple or full), departments, payment type, file format and
 * e-mail addresses. Both commands validate these choices inside a busy wrapper and turn them into
 * a GetNurceReportData request. ExecuteCommand downloads the report bytes and saves or opens them,
 * and SendToMailCommand asks the server to mail the report. After a successful server call the
 * current selections are written to the shared OrderReportByResponsibleState. Initialize later
 * restores them, after departments and month names are loaded, because the restore step filters
 * the loaded department list.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using MvvmCross.Core.ViewModels;
using welbeTra.Core.Common.Extensions;
using welbeTra.Core.Common.Models;
using welbeTra.Core.Common.Models.ViewModelParameters;
using welbeTra.Core.Common.Network.Rest.Enums;
using welbeTra.Core.Resources;
using welbeTra.Core.Units.Departments.DbViews;
using welbeTra.Core.Units.Departments.Services.Abstractions;
using welbeTra.Core.ViewModels.Abstract;
using welbeTra.Core.Helpers;
using welbeTra.Core.Units.Profile.Abstractions;
using welbeTra.Core.Units.Reports.DTO;
using welbeTra.Core.Units.Reports.Enums;
using welbeTra.Core.Units.Reports.Models;
using welbeTra.Core.Units.Reports.Services.Abstractions;
using welbeTra.Core.Units.Reports.Services;
using welbeTra.Core.Units.Reports.API.Abstractions;
using welbeTra.Core.Common.Abstractions;
using welbeTra.Core.PlatformAbstractions;
using PaymentType = welbeTra.Core.Units.Reports.Models.PaymentType;

namespace welbeTra.Core.ViewModels.Reports
{
    /// <summary>
    /// View model behind the report settings screen; every selection is a bindable property raised
    /// through SetProperty.
    /// </summary>
    public class OrderReportByResponsibleSettingsViewModel : BaseViewModel
    {
        #region Data members

        private readonly IDepartmentCacheService _departmentCacheService;

        private readonly IProfileService _profileService;

        /// <summary>
        /// Holds the persisted report state: read once in the constructor and written back by
        /// SaveReportState after a successful request.
        /// </summary>
        private readonly IReportStateService<OrderReportByResponsibleState> _reportStateService;

        /// <summary>
        /// Used only for the e-mail variants of the simple and full reports.
        /// </summary>
        private readonly IReportsApiService _reportsApiService;

        /// <summary>
        /// Used only for downloading report bytes in ExecuteCommand.
        /// </summary>
        private readonly IFilesFetchService _filesFetchService;

        private readonly ISaveFileService _saveFileService;

        /// <summary>
        /// Month mode computes a whole calendar month in the current year from SelectedMonthIndex,
        /// while Period mode uses SelectedDateFrom and SelectedDateTo.
        /// </summary>
        private List<ReportPeriodType> _reportPeriodTypes = new List<ReportPeriodType>
        {
            new ReportPeriodType {Name = Translator.GetText(@"PeriodTypeString"), Type = ReportPeriodEnum.Period},
            new ReportPeriodType {Name = Translator.GetText(@"MonthTypeString"), Type = ReportPeriodEnum.Month},
        };

        /// <summary>
        /// Simple selects the plain report endpoints and Full selects the detail endpoints in both
        /// GetReportFromServer and GetReportToMail.
        /// </summary>
        private List<ReportType> _reportTypes = new List<ReportType>
        {
            new ReportType {Type = ReportTypeEnum.Simple, Name = Translator.GetText(@"SimpleReportTypeString") },
            new ReportType {Type = ReportTypeEnum.Full, Name = Translator.GetText(@"FullReportTypeString") },
        };

        /// <summary>
        /// Zero-based index into MonthList, so 0 is January; date calculations add 1 to get the
        /// calendar month.
        /// </summary>
        private int? _selectedMonthIndex;
        private List<string> _monthList;
        private MvxCommand _editSelectedDateFromCommand;
        private ReportPeriodType _selectedReportPeriodType;
        private ReportType _selectedReportType;
        private List<ReportDepartmentView> _deparmtnets;
        private List<ReportDepartmentView> _selectedDepartments;
        private OrderReportByResponsibleState _orderReportState;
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
        /// <summary>
        /// Items wrap the payments enum with a translated name; only the Type value is sent to the
        /// server and persisted.
        /// </summary>
        private List<PaymentType> _paymentTypesItemsSource = new List<PaymentType>
        {
            new PaymentType { Name = Translator.GetText(@"CashButtonText"), Type = welbeTra.Core.Units.Payments.Models.PaymentType.Cash },
            new PaymentType { Name = Translator.GetText(@"CardButtonText"), Type = welbeTra.Core.Units.Payments.Models.PaymentType.Card },
            new PaymentType { Name = Translator.GetText(@"BankButtonText"), Type = welbeTra.Core.Units.Payments.Models.PaymentType.Bank },
        };
        private PaymentType _selectedPaymentType;
        private MvxAsyncCommand _executeCommand;
        private MvxAsyncCommand _sendToMailCommand;

        #endregion

        #region Constructor

        public OrderReportByResponsibleSettingsViewModel(IDepartmentCacheService departmentCacheService,
            IProfileService profileService,
            IReportStateService<OrderReportByResponsibleState> reportStateService,
            IReportsApiService reportsApiService,
            IFilesFetchService filesFetchService,
            ISaveFileService saveFileService)
        {
            _departmentCacheService = departmentCacheService;
            _profileService = profileService;
            _reportStateService = reportStateService;
            _reportsApiService = reportsApiService;
            _filesFetchService = filesFetchService;
            _saveFileService = saveFileService;

            // May be null when nothing has been saved yet, in which case RecoverReportSavedState
            // keeps the defaults.
            _orderReportState = _reportStateService.ReportState;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Also used as the first part of the saved file name.
        /// </summary>
        public override string Title => GetText("NurceReportString");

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
        /// Toggles the From calendar and always closes the To calendar, so at most one calendar is
        /// open at a time.
        /// </summary>
        public ICommand EditSelectedDateFromCommand => _editSelectedDateFromCommand ??
                                                       (_editSelectedDateFromCommand =
                                                           new MvxCommand(async () =>
                                                           {
                                                               ShowOpenCalendarTo = false;
                                                               ShowOpenCalendarFrom = !ShowOpenCalendarFrom;
                                                           }));

        public ReportPeriodType SelectedReportPeriodType
        {
            get => _selectedReportPeriodType;
            set
            {
                // Month mode needs no date pickers, so both calendars are hidden; a null value
                // leaves the calendars unchanged.
                if (value != null)
                {
                    if (value.Type == ReportPeriodEnum.Month)
                    {
                        ShowOpenCalendarFrom = false;
                        ShowOpenCalendarTo = false;
                    }
                }

                SetProperty(ref _selectedReportPeriodType, value);
            }
        }

        public ReportType SelectedReportType
        {
            get => _selectedReportType;
            set => SetProperty(ref _selectedReportType, value);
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

        public OrderReportByResponsibleState OrderReportState
        {
            get => _orderReportState;
            set => SetProperty(ref _orderReportState, value);
        }

        public DateTime? SelectedDateFrom
        {
            get => _selectedDateFrom;
            set
            {
                SetProperty(ref _selectedDateFrom, value);
                // DisplayDateFrom always follows the selection, including when ExecuteCommand
                // writes computed month bounds here.
                DisplayDateFrom = value;
            }
        }

        public DateTime? DisplayDateFrom
        {
            get => _displayDateFrom;
            set => SetProperty(ref _displayDateFrom, value);
        }

        public bool ShowOpenCalendarFrom
        {
            get => _showOpenCalendarFrom;
            set => SetProperty(ref _showOpenCalendarFrom, value);
        }

        public ICommand EditSelectedDateToCommand => _editSelectedDateToCommand ??
                                                     (_editSelectedDateToCommand =
                                                         new MvxCommand(async () =>
                                                         {
                                                             // Mirrors EditSelectedDateFromCommand: it closes the
                                                             // From calendar and toggles the To calendar.
                                                             ShowOpenCalendarFrom = false;
                                                             ShowOpenCalendarTo = !ShowOpenCalendarTo;
                                                         }));

        public DateTime? SelectedDateTo
        {
            get => _selectedDateTo;
            set
            {
                SetProperty(ref _selectedDateTo, value);
                // Keeps DisplayDateTo in step with every assignment, including restores from saved
                // state.
                DisplayDateTo = value;
            }
        }

        public DateTime? DisplayDateTo
        {
            get => _displayDateTo;
            set => SetProperty(ref _displayDateTo, value);
        }

        public bool ShowOpenCalendarTo
        {
            get => _showOpenCalendarTo;
            set => SetProperty(ref _showOpenCalendarTo, value);
        }

        public bool PdfSelected
        {
            get => _pdfSelected;
            set => SetProperty(ref _pdfSelected, value);
        }

        public bool XlsSelected
        {
            get => _xlsSelected;
            set => SetProperty(ref _xlsSelected, value);
        }

        public string Email
        {
            get => _email;
            set => SetProperty(ref _email, value);
        }

        public List<PaymentType> PaymentTypesItemsSource 
        {
            get => _paymentTypesItemsSource;
            set => SetProperty(ref _paymentTypesItemsSource, value);
        }

        public PaymentType SelectedPaymentType
        {
            get => _selectedPaymentType;
            set => SetProperty(ref _selectedPaymentType, value);
        }

        /// <summary>
        /// Validation and the server call run inside the busy wrapper, and the save or open dialog
        /// runs after it. serverResult starts unsucceeded, so any early validation return skips the
        /// whole file-handling block.
        /// </summary>
        public IMvxAsyncCommand ExecuteCommand => _executeCommand ?? (_executeCommand = new MvxAsyncCommand(async () =>
        {
            var serverResult = TryResult.Unsucceed<byte[]>();

            await ServerCommandWrapperService.ServerCommandWrapperWithBusy(async() =>
            {
                // Runs first because the code below dereferences SelectedReportPeriodType and
                // SelectedReportType.
                var checkSelectedTypeAndPeriodResult = await CheckSelectedTypeAndPeriod();
                if (!checkSelectedTypeAndPeriodResult){return;}

                var dateStart = DateTime.Today;
                var dateEnd = DateTime.Today;

                if (SelectedReportPeriodType.Type == ReportPeriodEnum.Month)
                {
                    var checkMonthPeriodTypeDataResult = await CheckMonthPeriodTypeData();
                    if (!checkMonthPeriodTypeDataResult){return;}

                    // Index 1 gives 1 February; the end is the first day of the next month minus
                    // one second, which is the last second of February in leap and non-leap years
                    // alike. Index 11 needs its own branch because month 13 does not exist, so it
                    // uses 1 January of the next year minus one second.
                    dateStart = new DateTime(DateTime.Today.Year, SelectedMonthIndex.Value + 1, 1);
                    dateEnd = (SelectedMonthIndex.Value != 11 ? new DateTime(DateTime.Today.Year, SelectedMonthIndex.Value + 2, 1) : new DateTime(DateTime.Today.Year + 1, 1, 1)).AddSeconds(-1);

                    // Writes the computed month bounds back so that the file name and the saved
                    // state show the actual range.
                    SelectedDateFrom = dateStart;
                    SelectedDateTo = dateEnd;
                }

                if (SelectedReportPeriodType.Type == ReportPeriodEnum.Period)
                {
                    var checkDatesPeriodTypeDataResult = await CheckDatesPeriodTypeData();
                    if (!checkDatesPeriodTypeDataResult) return;

                    // The range is inclusive: a To date of the 5th becomes the 5th at 23:59:59,
                    // and the start is truncated to midnight.
                    dateStart = SelectedDateFrom.Value.Date;
                    dateEnd = SelectedDateTo.Value.Date.AddHours(23).AddMinutes(59).AddSeconds(59);
                }

                // Local times are converted with ToUniversalTime before they are turned into UTC
                // milliseconds.
                var orderReportData = new GetNurceReportData
                {
                    DateStart = DateConvertor.DateTimeInUtcMilliseconds(dateStart.ToUniversalTime()),
                    DateEnd = DateConvertor.DateTimeInUtcMilliseconds(dateEnd.ToUniversalTime()),
                    DepartmentIds = SelectedDepartments?.Select(x => x.Id).ToList(),
                    FileType = PdfSelected ? FileTypeEnum.Pdf : FileTypeEnum.Xls,
                    PaymentType = SelectedPaymentType?.Type
                };

                serverResult = await GetReportFromServer(orderReportData);
            });
            
            if (serverResult.OperationSucceeded)
            {
                // SelectedDepartments is non-empty here, because success is reachable only after
                // CheckReportInfo has passed.
                var selectedDepartmentsNames = string.Join(", ", SelectedDepartments.Select(x => x.Name));

                // Produces a name such as "Title - DeptA, DeptB (dd.MM.yyyy - dd.MM.yyyy)" built
                // from the selected or computed dates.
                var filename = $"{Title} - {selectedDepartmentsNames} ({SelectedDateFrom.Value:dd.MM.yyyy} - {SelectedDateTo.Value:dd.MM.yyyy})";

                if (PdfSelected)
                {
                    // True means the user chose the save button and false means the open button;
                    // only PDF offers this choice.
                    var savePdf = await UserInteractionService.ConfirmAsync(Translator.GetText("ReportsActionDialogText"), 
                        null,
                        Translator.GetText("ReportsActionDialogSave"),
                        Translator.GetText("ReportsActionDialogOpen"), 
                        true);

                    if (savePdf)
                    {
                        _saveFileService.SaveFile(serverResult.Result, FileTypeEnum.Pdf, filename);
                    }
                    else
                    {
                        // Opening writes the bytes to a temporary file and then navigates to the
                        // report viewer with that path and the display name.
                        var path = await _saveFileService.SaveTempFile(serverResult.Result);

                        await NavigationService.Navigate<ReportViewViewModel, ViewModelParameter>(new ViewModelParameter(new OpenReportToViewParameter(path, filename)));
                    }
                }
                else
                {
                    // XLS files are always saved directly, with no prompt.
                    _saveFileService.SaveFile(serverResult.Result, FileTypeEnum.Xls, filename);
                }
            }
        }));

        /// <summary>
        /// Picks the endpoint by report type. If the type matches neither branch, serverResult
        /// stays false and the "no data" alert is shown. Any failure reports no data for the
        /// period, and state is saved only on success. The returned bytes can be null if the call
        /// succeeded but carried no Result.
        /// </summary>
        private async Task<TryResult<byte[]>> GetReportFromServer(GetNurceReportData orderReportData)
        {
            var serverResult = false;

            var byteReport = new byte[]{};

            if (SelectedReportType.Type == ReportTypeEnum.Simple)
            {
                var getOrderReportResult = await _filesFetchService.GetNurceReport(orderReportData);

                serverResult = getOrderReportResult.OperationSucceeded;

                byteReport = getOrderReportResult.Result?.Report;
            }

            if (SelectedReportType.Type == ReportTypeEnum.Full)
            {
                var getOrderReportResult = await _filesFetchService.GetNurceDetailReport(orderReportData);

                serverResult = getOrderReportResult.OperationSucceeded;

                byteReport = getOrderReportResult.Result?.Report;
            }
            
            if (!serverResult)
            {
                await AsyncAlertFromResources("NoDataForCurrentPeriodString");
                
                return TryResult.Unsucceed<byte[]>();
            }

            SaveReportState();

            return TryResult.Create(true, byteReport);
        }

        /// <summary>
        /// Same dispatch and failure handling as GetReportFromServer, but the server sends the file
        /// to the listed addresses and no bytes come back.
        /// </summary>
        private async Task<TryResult<bool>> GetReportToMail(GetNurceReportData orderReportData)
        {
            var serverResult = false;
            
            if (SelectedReportType.Type == ReportTypeEnum.Simple)
            {
                var getOrderReportToMailResult = await _reportsApiService.GetNurceReportToMail(orderReportData);

                serverResult = getOrderReportToMailResult.OperationSucceeded;
            }

            if (SelectedReportType.Type == ReportTypeEnum.Full)
            {
                var getOrderReportToMailResult = await _reportsApiService.GetNurceDetailReportToMail(orderReportData);

                serverResult = getOrderReportToMailResult.OperationSucceeded;
            }

            if (!serverResult)
            {
                await AsyncAlertFromResources("NoDataForCurrentPeriodString");

                return TryResult.Unsucceed<bool>();
            }

            SaveReportState();

            return TryResult.Create(true, true);
        }

        /// <summary>
        /// Follows the same validation order as ExecuteCommand and adds an e-mail check. In Month
        /// mode it does not write the computed bounds back to SelectedDateFrom/To, so the saved
        /// state keeps whatever dates were already selected.
        /// </summary>
        public IMvxAsyncCommand SendToMailCommand => _sendToMailCommand ?? (_sendToMailCommand = new MvxAsyncCommand(async () =>
        {
            TryResult<bool> result = null;

            await ServerCommandWrapperService.ServerCommandWrapperWithBusy(async () =>
            {
                var checkSelectedTypeAndPeriodResult = await CheckSelectedTypeAndPeriod();
                if (!checkSelectedTypeAndPeriodResult){return;}

                var dateStart = DateTime.Today;
                var dateEnd = DateTime.Today;

                if (SelectedReportPeriodType.Type == ReportPeriodEnum.Month)
                {
                    var checkMonthPeriodTypeDataResult = await CheckMonthPeriodTypeData();
                    if (!checkMonthPeriodTypeDataResult){return;}

                    // Validation has already ensured the index is non-null; the extra check keeps
                    // the default of today otherwise.
                    if (SelectedMonthIndex != null)
                    {
                        dateStart = new DateTime(DateTime.Today.Year, SelectedMonthIndex.Value + 1, 1);
                        // Same month-bound rule as ExecuteCommand: index 11 rolls over to 1
                        // January of the next year minus one second.
                        dateEnd = (SelectedMonthIndex.Value != 11 ? new DateTime(DateTime.Today.Year, SelectedMonthIndex.Value + 2, 1) : new DateTime(DateTime.Today.Year + 1, 1, 1)).AddSeconds(-1);
                    }
                }

                if (SelectedReportPeriodType.Type == ReportPeriodEnum.Period)
                {
                    var checkDatesPeriodTypeDataResult = await CheckDatesPeriodTypeData();
                    if (!checkDatesPeriodTypeDataResult) return;

                    if (SelectedDateFrom != null && SelectedDateTo != null)
                    {
                        dateStart = SelectedDateFrom.Value.Date;
                        // The end becomes the last second of the To day, as in ExecuteCommand.
                        dateEnd = SelectedDateTo.Value.Date.AddHours(23).AddMinutes(59).AddSeconds(59);
                    }
                }

                // E-mail is checked last, so alerts appear in this order: type or period missing,
                // dates or month, departments or file type, then addresses.
                var checkEmailsResult = await CheckEmails(Email);

                if (!checkEmailsResult.OperationSucceeded) return;

                var orderReportData = new GetNurceReportData
                {
                    DateStart = DateConvertor.DateTimeInUtcMilliseconds(dateStart),
                    DateEnd = DateConvertor.DateTimeInUtcMilliseconds(dateEnd),
                    DepartmentIds = SelectedDepartments?.Select(x => x.Id).ToList(),
                    FileType = PdfSelected ? FileTypeEnum.Pdf : FileTypeEnum.Xls,
                    PaymentType = SelectedPaymentType?.Type,
                    Mails = checkEmailsResult.Result
                };

                var getReportToMailResult = await GetReportToMail(orderReportData);

                result = getReportToMailResult;
            });
        }));

        #endregion

        #region Methods

        /// <summary>
        /// Order matters: Departments must be loaded before RecoverReportSavedState filters them by
        /// saved ids. Period is set as the default before a saved period type can override it.
        /// </summary>
        public override Task Initialize()
        {
            return ServerCommandWrapperService.ServerCommandWrapperWithBusy(async() =>
            {
                // Departments come from the cache, filtered by the department ids in the current
                // profile.
                Departments = await _departmentCacheService.GetDepartmentsForReport(_profileService.Profile.DepartmentIds);

                InitMonths();

                SelectedReportPeriodType = ReportPeriodTypes.FirstOrDefault(x => x.Type == ReportPeriodEnum.Period);

                RecoverReportSavedState();
            });
        }

        /// <summary>
        /// Copies each saved selection back onto the bindable properties. Lookups by Type reuse
        /// this instance's own list items, so the pickers can match the selected item.
        /// </summary>
        private void RecoverReportSavedState()
        {
            if (_orderReportState == null) return;

            //Restore MonthIndex
            SelectedMonthIndex = _orderReportState.SelectedMonthIndex;

            //Restore DeparmentList

            if (_orderReportState.SelectedDepartmentIds != null)
            {
                // Only saved ids still present in the loaded department list come back;
                // departments removed from the profile are dropped silently.
                SelectedDepartments = Departments.Where(x => _orderReportState.SelectedDepartmentIds.Contains(x.Id)).ToList();
            }

            //Restore PaymentType

            if (_orderReportState.SelectedPaymentType != null)
            {
                // A saved payment type with no matching item leaves SelectedPaymentType null.
                SelectedPaymentType = PaymentTypesItemsSource.FirstOrDefault(x => x.Type == _orderReportState.SelectedPaymentType);
            }

            //Restore FileType

            PdfSelected = _orderReportState.PdfSelected;
            // Both flags are restored independently, so a saved state can have both formats
            // selected.
            XlsSelected = _orderReportState.XlsSelected;


            //Restore reportType

            SelectedReportType = ReportTypes.FirstOrDefault(x => _orderReportState.ReportType.Type == x.Type);

            //Restore ReportPeriodType

            SelectedReportPeriodType = ReportPeriodTypes.FirstOrDefault(x => x.Type == _orderReportState.SelectedReportPeriodType.Type);

            //Dates

            SelectedDateFrom = _orderReportState.DateFrom;

            // Dates are restored through the setters, so DisplayDateFrom/To follow, and they are
            // restored even when the period type is Month.
            SelectedDateTo = _orderReportState.DateTo;

            Email = _orderReportState.Email;
        }

        /// <summary>
        /// Creates the state on first use, copies the current selections and hands the object to
        /// the service before persisting it. Called only after a server call has succeeded.
        /// </summary>
        private void SaveReportState()
        {
            if (_orderReportState == null)
            {
                _orderReportState = new OrderReportByResponsibleState();
            }

            _orderReportState.SelectedMonthIndex = SelectedMonthIndex;
            _orderReportState.ReportType = SelectedReportType;
            _orderReportState.DateFrom = SelectedDateFrom;
            _orderReportState.DateTo = SelectedDateTo;
            _orderReportState.SelectedReportPeriodType = SelectedReportPeriodType;

            _orderReportState.PdfSelected = PdfSelected;
            _orderReportState.XlsSelected = XlsSelected;

            // Departments are stored as ids because the department objects are reloaded on the
            // next Initialize and matched by id.
            _orderReportState.SelectedDepartmentIds = SelectedDepartments?.Select(x => x.Id).ToList();

            _orderReportState.Email = Email;

            _orderReportState.SelectedPaymentType = SelectedPaymentType?.Type;

            // Assigning back matters when the state was just created, so that the service holds
            // the same object that is later mutated.
            _reportStateService.ReportState = _orderReportState;

            _reportStateService.SaveState();
        }

        /// <summary>
        /// Month names are rebuilt in the new culture. The index is saved before MonthList is
        /// replaced and reassigned afterwards, so the same month stays selected by position.
        /// </summary>
        protected override void RefreshLocale()
        {
            base.RefreshLocale();

            var savedMonth = SelectedMonthIndex;

            InitMonths();

            SelectedMonthIndex = savedMonth;
        }

        /// <summary>
        /// DateTimeFormatInfo.MonthNames has 13 entries, and the last one is empty for 12-month
        /// calendars. Dropping empty names leaves 12, so list position plus one equals the month
        /// number used in the date calculations.
        /// </summary>
        private async void InitMonths()
        {
            var dateTimeInfo = DateTimeFormatInfo.GetInstance(Translator.CultureInfo);

            if (dateTimeInfo != null)
            {
                var months = dateTimeInfo.MonthNames.Where(x => !String.IsNullOrEmpty(x)).Select(x => x.GetFirstUpperCase());
                MonthList = months.ToList();
            }
        }

        /// <summary>
        /// Checks shared by both period modes: at least one department and at least one file format
        /// must be chosen.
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
        /// Splits the input on commas with trimming and validates each entry. For two entries where
        /// the second fails IsValidEmail, the alert names that second entry and nothing is
        /// returned. Empty input, or input that splits to nothing, prompts for an e-mail.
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

        private async Task<bool> CheckDatesPeriodTypeData()
        {
            if (SelectedDateFrom == null || SelectedDateTo == null)
            {
                await AsyncAlertFromResources("SelectPeriodDatesString");

                return false;
            }

            // Equal From and To dates pass, so a single-day report is allowed; only a To date
            // earlier than the From date is rejected.
            if (SelectedDateTo.Value < SelectedDateFrom.Value)
            {
                await AsyncAlertFromResources("WrongPeriodDataString");

                return false;
            }

            // Department and format checks run only after the dates are valid, so the user sees
            // one alert at a time.
            var checkReportInfoResult = await CheckReportInfo();

            if (!checkReportInfoResult) return false;
            
            return true;
        }

        /// <summary>
        /// Month mode only requires a selected month index; the year is always the current one.
        /// </summary>
        private async Task<bool> CheckMonthPeriodTypeData()
        {
            if (SelectedMonthIndex == null)
            {
                await AsyncAlertFromResources("SelectMonthString");

                return false;
            }

            var checkReportInfoResult = await CheckReportInfo();

            if (!checkReportInfoResult) return false;

            return true;
        }

        /// <summary>
        /// Guards the two selections that both commands dereference unconditionally right after
        /// this check.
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


        #endregion
    }
}
