/*
 * Collects the settings for an order report and then downloads the report or has it emailed. The
 * settings are report type, a date range or a month of the current year, departments, excluded
 * discounts, excluded service codes, payment type, file format and recipient emails. Initialize
 * loads discounts and departments for the profile's departments, builds the month names, defaults
 * to the date-range period and restores the last saved settings. Both commands run the same
 * validation chain, build a request and call the endpoint that matches the report type. Only a
 * successful call writes the current settings back through the report state service.
 */
using MvvmCross.Core.ViewModels;
using welbeTra.Core.Common.Abstractions;
using welbeTra.Core.Common.Extensions;
using welbeTra.Core.Common.Models;
using welbeTra.Core.Common.Models.ViewModelParameters;
using welbeTra.Core.Common.Network.Rest.Enums;
using welbeTra.Core.Helpers;
using welbeTra.Core.PlatformAbstractions;
using welbeTra.Core.Resources;
using welbeTra.Core.Units.Departments.DbViews;
using welbeTra.Core.Units.Departments.Services.Abstractions;
using welbeTra.Core.Units.Discounts.DbViews;
using welbeTra.Core.Units.Discounts.Services.Abstractions;
using welbeTra.Core.Units.Payments.Models;
using welbeTra.Core.Units.Profile.Abstractions;
using welbeTra.Core.Units.Reports.API.Abstractions;
using welbeTra.Core.Units.Reports.DTO;
using welbeTra.Core.Units.Reports.Enums;
using welbeTra.Core.Units.Reports.Models;
using welbeTra.Core.Units.Reports.Services.Abstractions;
using welbeTra.Core.ViewModels.Abstract;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using PaymentType = welbeTra.Core.Units.Reports.Models.PaymentType;

namespace welbeTra.Core.ViewModels.Reports
{
    /// <summary>
    /// Each getter and setter raises change notifications through SetProperty, so the view stays in
    /// step with these values.
    /// </summary>
    public class OrderReportSettingsViewModel : BaseViewModel
    {
        private readonly IFilesFetchService _filesFetchService;
        private readonly IProfileService _profileService;
        private readonly ISaveFileService _saveFileService;
        private readonly IDiscountCacheService _discountCacheService;
        private readonly IDepartmentCacheService _departmentCacheService;
        private readonly IReportsApiService _reportsApiService;
        private readonly IReportStateService<OrderReportState> _reportStateSaveService;

        /// <summary>
        /// Zero-based position in MonthList, so 0 is January and 11 is December. Null means no
        /// month has been picked, which CheckMonthPeriodTypeData rejects.
        /// </summary>
        private int? _selectedMonthIndex;

        private List<string> _monthList;

        /// <summary>
        /// Display names are translated once, when the object is built. RefreshLocale in this class
        /// rebuilds only MonthList, not this list.
        /// </summary>
        private List<ReportPeriodType> _reportPeriodTypes = new List<ReportPeriodType>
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
            }
        };

        /// <summary>
        /// The Type of the selected entry decides which endpoint GetReportFromServer and
        /// GetReportToMail call.
        /// </summary>
        private List<ReportType> _reportTypes = new List<ReportType>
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

        /// <summary>
        /// Here PaymentType is the alias for the Reports model. Its Type field holds the Payments
        /// enum value, which is why the enum is written out in full.
        /// </summary>
        private List<PaymentType> _paymentTypesItemsSource = new List<PaymentType>
        {
            new PaymentType
            {
                Name = Translator.GetText("CashButtonText"),
                Type = welbeTra.Core.Units.Payments.Models.PaymentType.Cash
            },
            new PaymentType
            {
                Name = Translator.GetText("CardButtonText"),
                Type = welbeTra.Core.Units.Payments.Models.PaymentType.Card
            },
            new PaymentType
            {
                Name = Translator.GetText("BankButtonText"),
                Type = welbeTra.Core.Units.Payments.Models.PaymentType.Bank
            }
        };

        /// <summary>
        /// Comma-separated service codes. Both commands split them with SplitWithTrim and send them
        /// as ExcludeServiceCodes, so listed services are left out of the report.
        /// </summary>
        public string ServicesString
        {
            get => _servicesString;
            set => SetProperty(ref _servicesString, value);
        }

        private string _servicesString;

        public ICommand EditSelectedDateFromCommand
        {
            get
            {
                // Created on first access and then cached. It closes the "to" calendar while
                // toggling the "from" one, so at most one calendar is open.
                return _editSelectedDateFromCommand ?? (_editSelectedDateFromCommand = new MvxCommand(async () =>
                {
                    ShowOpenCalendarTo = false;
                    ShowOpenCalendarFrom = !ShowOpenCalendarFrom;
                }));
            }
        }

        private MvxCommand _editSelectedDateFromCommand;

        public ReportPeriodType SelectedReportPeriodType
        {
            get => _selectedReportPeriodType;
            set
            {
                // Picking Month closes both calendars because dates are then computed, not chosen.
                // A null value skips this and is simply stored.
                if (value != null && value.Type == ReportPeriodEnum.Month)
                {
                    ShowOpenCalendarFrom = false;
                    ShowOpenCalendarTo = false;
                }

                SetProperty(ref _selectedReportPeriodType, value);
            }
        }
        private ReportPeriodType _selectedReportPeriodType;

        public List<ReportPeriodType> ReportPeriodTypes
        {
            get => _reportPeriodTypes;
            set => SetProperty(ref _reportPeriodTypes, value);
        }

        public ReportType SelectedReportType
        {
            get => _selectedReportType;
            set => SetProperty(ref _selectedReportType, value);
        }

        private ReportType _selectedReportType;

        public List<ReportType> ReportTypes
        {
            get => _reportTypes;
            set => SetProperty(ref _reportTypes, value);
        }

        public override string Title
        {
            get => GetText("OrderReportTitle");
        }

        /// <summary>
        /// Filled in Initialize from the discount cache for the profile's departments.
        /// RecoverReportSavedState filters this list by saved ids.
        /// </summary>
        public List<ReportDiscountView> Discounts
        {
            get => _discounts;
            set => SetProperty(ref _discounts, value);
        }

        private List<ReportDiscountView> _discounts;

        /// <summary>
        /// The ids of these discounts are sent as ExcludeDiscountIds, so selecting a discount
        /// removes it from the report.
        /// </summary>
        public List<ReportDiscountView> SelectedDiscounts
        {
            get => _selectedDiscounts;
            set => SetProperty(ref _selectedDiscounts, value);
        }

        private List<ReportDiscountView> _selectedDiscounts;

        /// <summary>
        /// Filled in Initialize from the department cache for the profile's departments.
        /// </summary>
        public List<ReportDepartmentView> Departments
        {
            get => _deparmtnets;
            set => SetProperty(ref _deparmtnets, value);
        }

        private List<ReportDepartmentView> _deparmtnets;

        /// <summary>
        /// Must be non-empty to pass CheckReportInfo. The names are joined with ", " to build the
        /// downloaded file's name.
        /// </summary>
        public List<ReportDepartmentView> SelectedDepartments
        {
            get => _selectedDepartments;
            set => SetProperty(ref _selectedDepartments, value);
        }

        private List<ReportDepartmentView> _selectedDepartments;

        /// <summary>
        /// Taken from the state service in the constructor. RecoverReportSavedState and
        /// SaveReportState work on the backing field, not on this property.
        /// </summary>
        public OrderReportState OrderReportState
        {
            get => _orderReportState;
            set => SetProperty(ref _orderReportState, value);
        }

        private OrderReportState _orderReportState;

        public DateTime? SelectedDateFrom
        {
            get => _selectedDateFrom;
            set
            {
                // Every new selection is copied into DisplayDateFrom, while DisplayDateFrom can
                // still be set on its own without changing the selection.
                SetProperty(ref _selectedDateFrom, value);
                DisplayDateFrom = value;
            }
        }

        private DateTime? _selectedDateFrom;

        public DateTime? DisplayDateFrom
        {
            get => _displayDateFrom;
            set => SetProperty(ref _displayDateFrom, value);
        }

        private DateTime? _displayDateFrom;

        public bool ShowOpenCalendarFrom
        {
            get => _showOpenCalendarFrom;
            set => SetProperty(ref _showOpenCalendarFrom, value);
        }

        private bool _showOpenCalendarFrom;

        public ICommand EditSelectedDateToCommand
        {
            get
            {
                return _editSelectedDateToCommand ?? (_editSelectedDateToCommand = new MvxCommand(async () =>
                {
                    ShowOpenCalendarFrom = false;
                    ShowOpenCalendarTo = !ShowOpenCalendarTo;
                }));
            }
        }

        private MvxCommand _editSelectedDateToCommand;

        public DateTime? SelectedDateTo
        {
            get => _selectedDateTo;
            set
            {
                // Every new selection is copied into DisplayDateTo, the same pairing as for the
                // "from" date.
                SetProperty(ref _selectedDateTo, value);
                DisplayDateTo = value;
            }
        }

        private DateTime? _selectedDateTo;

        public DateTime? DisplayDateTo
        {
            get => _displayDateTo;
            set => SetProperty(ref _displayDateTo, value);
        }

        private DateTime? _displayDateTo;

        public bool ShowOpenCalendarTo
        {
            get => _showOpenCalendarTo;
            set => SetProperty(ref _showOpenCalendarTo, value);
        }

        private bool _showOpenCalendarTo;

        /// <summary>
        /// Independent of XlsSelected. The request asks for Pdf whenever this is true, so Pdf wins
        /// if both are set, and Xls is used otherwise.
        /// </summary>
        public bool PdfSelected
        {
            get => _pdfSelected;
            set => SetProperty(ref _pdfSelected, value);
        }

        private bool _pdfSelected;

        /// <summary>
        /// Read only by CheckReportInfo, which needs at least one format, and by the saved state.
        /// It never picks the format by itself.
        /// </summary>
        public bool XlsSelected
        {
            get => _xlsSelected;
            set => SetProperty(ref _xlsSelected, value);
        }

        private bool _xlsSelected;

        /// <summary>
        /// One or more addresses separated by commas. CheckEmails validates them before a mail
        /// request is sent.
        /// </summary>
        public string Email
        {
            get => _email;
            set => SetProperty(ref _email, value);
        }

        private string _email;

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

        private PaymentType _selectedPaymentType;

        public IMvxAsyncCommand ExecuteCommand
        {
            get
            {
                // serverResult starts out unsucceeded, so any early return inside the busy
                // wrapper, such as a failed check, also skips the save and open step below.
                return _executeCommand ?? (_executeCommand = new MvxAsyncCommand(async () =>
                {
                    var serverResult = TryResult.Unsucceed<byte[]>();

                    await ServerCommandWrapperService.ServerCommandWrapperWithBusy(async () =>
                    {
                        // The null checks on report type and period type must come first, because
                        // the code below dereferences SelectedReportPeriodType and
                        // GetReportFromServer dereferences SelectedReportType.
                        if (!await CheckSelectedTypeAndPeriod().ConfigureAwait(false))
                            return;

                        var dateFrom = DateTime.Today;
                        var dateTo = DateTime.Today;

                        if (SelectedReportPeriodType.Type == ReportPeriodEnum.Month)
                        {
                            if (!await CheckMonthPeriodTypeData().ConfigureAwait(false))
                                return;

                            // Index 0–11 becomes calendar month 1–12 of the current year. The end
                            // is the first day of the next month minus one second. Index 1 gives 1
                            // February 00:00:00 to 1 March minus 1 s, so the last day of February
                            // at 23:59:59. Index 11 rolls over to 1 January of the next year,
                            // giving 31 December 23:59:59.
                            dateFrom = new DateTime(DateTime.Today.Year, SelectedMonthIndex.Value + 1, 1);
                            dateTo = new DateTime(
                                SelectedMonthIndex.Value != 11 ? DateTime.Today.Year : DateTime.Today.Year + 1,
                                SelectedMonthIndex.Value == 11 ? 1 : SelectedMonthIndex.Value + 2,
                                1).AddSeconds(-1);

                            // The computed range is written back so that the file name and the
                            // saved state show the month's actual dates.
                            SelectedDateFrom = dateFrom;
                            SelectedDateTo = dateTo;
                        }

                        if (SelectedReportPeriodType.Type == ReportPeriodEnum.Period)
                        {
                            if (!await CheckDatesPeriodTypeData().ConfigureAwait(false))
                                return;

                            // The range covers whole days. Picking the 3rd and the 5th gives the
                            // 3rd at 00:00:00 through the 5th at 23:59:59.
                            dateFrom = SelectedDateFrom.Value.Date;
                            dateTo = SelectedDateTo.Value.Date.AddHours(23).AddMinutes(59).AddSeconds(59);
                        }

                        var excludeServices = ServicesString.SplitWithTrim(',');

                        // The local times are converted with ToUniversalTime before being turned
                        // into milliseconds. A null department, discount or payment selection is
                        // sent as null.
                        var data = new GetOrderReportData
                        {
                            DateStart = DateConvertor.DateTimeInUtcMilliseconds(dateFrom.ToUniversalTime()),
                            DateEnd = DateConvertor.DateTimeInUtcMilliseconds(dateTo.ToUniversalTime()),
                            DepartmentIds = SelectedDepartments?.Select(x => x.Id).ToList(),
                            ExcludeServiceCodes = excludeServices?.ToList(),
                            ExcludeDiscountIds = SelectedDiscounts?.Select(x => x.Id).ToList(),
                            FileType = PdfSelected ? FileTypeEnum.Pdf : FileTypeEnum.Xls,
                            PaymentType = SelectedPaymentType?.Type
                        };

                        serverResult = await GetReportFromServer(data).ConfigureAwait(false);
                    });

                    // Reached only after validation passed and the fetch succeeded, so
                    // SelectedDepartments is non-empty here.
                    if (serverResult.OperationSucceeded)
                    {
                        var departments = string.Join(", ", SelectedDepartments.Select(x => x.Name));

                        // Builds a name such as "Title - Dept A, Dept B (dd.MM.yyyy - dd.MM.yyyy)"
                        // from the selected range. In Month mode that range was filled in above.
                        var fileNamewithoutExtension = $"{Title} - {departments} ({SelectedDateFrom:dd.MM.yyyy} - {SelectedDateTo:dd.MM.yyyy})";

                        if (PdfSelected)
                        {
                            // The Save and Open texts are passed as the dialog's two button
                            // labels.
                            var openFile = await UserInteractionService.ConfirmAsync(
                                Translator.GetText("ReportsActionDialogText"),
                                null,
                                Translator.GetText("ReportsActionDialogSave"),
                                Translator.GetText("ReportsActionDialogOpen"));

                            // A true answer saves the PDF under the built name. Otherwise the
                            // bytes go to a temp file, which ReportViewViewModel opens for
                            // viewing.
                            if (openFile)
                            {
                                _saveFileService.SaveFile(serverResult.Result, FileTypeEnum.Pdf, fileNamewithoutExtension);
                            }
                            else
                            {
                                var tempFilePath = await _saveFileService.SaveTempFile(serverResult.Result);

                                await NavigationService.Navigate<ReportViewViewModel, ViewModelParameter>(new ViewModelParameter(new OpenReportToViewParameter(tempFilePath, fileNamewithoutExtension)));
                            }
                        }
                        else
                        {
                            // Xls reports are saved directly, without asking the user.
                            _saveFileService.SaveFile(serverResult.Result, FileTypeEnum.Xls, fileNamewithoutExtension);
                        }
                    }
                }));
            }
        }

        private IMvxAsyncCommand _executeCommand;

        /// <summary>
        /// Calls the simple or full fetch depending on SelectedReportType. On failure it shows the
        /// "no data" alert and returns an unsucceeded result. On success it saves the settings,
        /// then returns the report bytes.
        /// </summary>
        private async Task<TryResult<byte[]>> GetReportFromServer(GetOrderReportData orderReportData)
        {
            var operationSucceeded = false;
            var result = new byte[0];

            if (SelectedReportType.Type == ReportTypeEnum.Simple)
            {
                var simpleDataFile = await _filesFetchService.AttemptGetSimpleOrderReportFromServer(orderReportData)
                    .ConfigureAwait(false);

                operationSucceeded = simpleDataFile.OperationSucceeded;
                result = simpleDataFile.Result?.Report;
            }

            if (SelectedReportType.Type == ReportTypeEnum.Full)
            {
                var dataFile = await _filesFetchService.AttemptGetOrderReportFromServer(orderReportData)
                    .ConfigureAwait(false);

                operationSucceeded = dataFile.OperationSucceeded;
                result = dataFile.Result?.Report;
            }

            if (!operationSucceeded)
            {
                await AsyncAlertFromResources(stringKey: "NoDataForCurrentPeriodString").ConfigureAwait(false);

                return TryResult.Unsucceed<byte[]>();
            }

            // The state is saved only after a successful fetch, so settings from a failed attempt
            // are not remembered.
            SaveReportState();

            return TryResult.Create(true, result);
        }

        public IMvxAsyncCommand SendToMailCommand
        {
            get
            {
                // Runs the same checks and date math as ExecuteCommand, but does not write a month
                // range back to the selected dates. It also validates the emails after the period
                // checks and before any request.
                return _sendToMailCommand ?? (_sendToMailCommand = new MvxAsyncCommand(async () =>
                {
                    await ServerCommandWrapperService.ServerCommandWrapperWithBusy(async () =>
                    {
                        if (!await CheckSelectedTypeAndPeriod().ConfigureAwait(false))
                            return;

                        var dateFrom = DateTime.Today;
                        var dateTo = DateTime.Today;

                        if (SelectedReportPeriodType.Type == ReportPeriodEnum.Month)
                        {
                            if (!await CheckMonthPeriodTypeData().ConfigureAwait(false))
                                return;

                            dateFrom = new DateTime(DateTime.Today.Year, SelectedMonthIndex.Value + 1, 1);
                            dateTo = new DateTime(
                                SelectedMonthIndex.Value != 11 ? DateTime.Today.Year : DateTime.Today.Year + 1,
                                SelectedMonthIndex.Value == 11 ? 1 : SelectedMonthIndex.Value + 2,
                                1).AddSeconds(-1);
                        }

                        if (SelectedReportPeriodType.Type == ReportPeriodEnum.Period)
                        {
                            if (!await CheckDatesPeriodTypeData().ConfigureAwait(false))
                                return;

                            dateFrom = SelectedDateFrom.Value.Date;
                            dateTo = SelectedDateTo.Value.Date.AddHours(23).AddMinutes(59).AddSeconds(59);
                        }

                        var excludeServices = ServicesString.SplitWithTrim(',');

                        // CheckEmails shows its own alert on failure. On success its Result holds
                        // the trimmed address list.
                        var checkedMails = await CheckEmails(Email).ConfigureAwait(false);
                        if (!checkedMails.OperationSucceeded)
                            return;

                        // Unlike the download request, the dates here go to DateConvertor without
                        // a ToUniversalTime call.
                        var orderReportData = new GetOrderReportToMailData
                        {
                            DateStart = DateConvertor.DateTimeInUtcMilliseconds(dateFrom),
                            DateEnd = DateConvertor.DateTimeInUtcMilliseconds(dateTo),
                            DepartmentIds = SelectedDepartments?.Select(x => x.Id).ToList(),
                            ExcludeServiceCodes = excludeServices?.ToList(),
                            ExcludeDiscountIds = SelectedDiscounts?.Select(x => x.Id).ToList(),
                            FileType = PdfSelected ? FileTypeEnum.Pdf : FileTypeEnum.Xls,
                            PaymentType = SelectedPaymentType?.Type,
                            Emails = checkedMails.Result
                        };

                        await GetReportToMail(orderReportData).ConfigureAwait(false);
                    });
                }));
            }
        }

        private IMvxAsyncCommand _sendToMailCommand;

        /// <summary>
        /// No file comes back. Only the success flag decides between the "no data" alert and saving
        /// the settings.
        /// </summary>
        private async Task GetReportToMail(GetOrderReportToMailData orderReportData)
        {
            var operationSucceeded = false;

            if (SelectedReportType.Type == ReportTypeEnum.Simple)
            {
                var simpleReportTryResult = await _reportsApiService.GetOrderSimpleReportToMail(orderReportData)
                    .ConfigureAwait(false);

                operationSucceeded = simpleReportTryResult.OperationSucceeded;
            }

            if (SelectedReportType.Type == ReportTypeEnum.Full)
            {
                var reportTryResult = await _reportsApiService.GetOrderReportToMail(orderReportData).ConfigureAwait(false);

                operationSucceeded = reportTryResult.OperationSucceeded;
            }

            if (!operationSucceeded)
            {
                await AsyncAlertFromResources(stringKey: "NoDataForCurrentPeriodString").ConfigureAwait(false);
            }
            else
            {
                SaveReportState();
            }
        }

        /// <summary>
        /// The saved state may be null. RecoverReportSavedState then returns early, and
        /// SaveReportState creates a new state.
        /// </summary>
        public OrderReportSettingsViewModel(
            IFilesFetchService filesFetchService,
            IProfileService profileService,
            ISaveFileService saveFileService,
            IReportStateService<OrderReportState> reportStateSaveService,
            IDiscountCacheService discountCacheService,
            IDepartmentCacheService departmentCacheService,
            IReportsApiService reportsApiService)
        {
            _filesFetchService = filesFetchService;
            _profileService = profileService;
            _saveFileService = saveFileService;
            _reportStateSaveService = reportStateSaveService;
            _discountCacheService = discountCacheService;
            _departmentCacheService = departmentCacheService;
            _reportsApiService = reportsApiService;

            _orderReportState = _reportStateSaveService.ReportState;
        }

        public override async Task Initialize()
        {
            // The order matters here. Discounts and departments must be loaded before
            // RecoverReportSavedState, because it filters those lists by saved id. The period type
            // defaults to Period first and may then be replaced by the restored one.
            await ServerCommandWrapperService.ServerCommandWrapperWithBusy(async () =>
            {
                var profile = _profileService.Profile;

                Discounts = await _discountCacheService.GetDiscountsForReport(profile.DepartmentIds);
                Departments = await _departmentCacheService.GetDepartmentsForReport(profile.DepartmentIds);

                InitMonths();

                SelectedReportPeriodType = ReportPeriodTypes.FirstOrDefault(x => x.Type == ReportPeriodEnum.Period);

                RecoverReportSavedState();
            });
        }

        /// <summary>
        /// Leaves the defaults untouched when nothing was saved. Selections are rebuilt by matching
        /// saved ids and types against the lists that were just loaded, so ids missing from the
        /// current lists are dropped.
        /// </summary>
        private void RecoverReportSavedState()
        {
            if (_orderReportState == null)
                return;

            SelectedMonthIndex = _orderReportState.SelectedMonthIndex;

            if (_orderReportState.SelectedDepartmentIds != null)
            {
                SelectedDepartments = Departments
                    .Where(x => _orderReportState.SelectedDepartmentIds.Contains(x.Id)).ToList();
            }

            if (_orderReportState.SelectedDiscountIds != null)
            {
                SelectedDiscounts = Discounts
                    .Where(x => _orderReportState.SelectedDiscountIds.Contains(x.Id)).ToList();
            }

            if (_orderReportState.SelectedPaymentType.HasValue)
            {
                SelectedPaymentType = PaymentTypesItemsSource
                    .FirstOrDefault(x => x.Type == _orderReportState.SelectedPaymentType);
            }

            PdfSelected = _orderReportState.PdfSelected;
            XlsSelected = _orderReportState.XlsSelected;

            // Looks up the matching instance in ReportTypes by Type rather than reusing the saved
            // object, and the period type is handled the same way.
            SelectedReportType = ReportTypes.FirstOrDefault(x => _orderReportState.ReportType.Type == x.Type);

            // The period type is set before the dates. Setting Month here closes both calendars,
            // and the saved dates are then assigned afterwards.
            SelectedReportPeriodType = ReportPeriodTypes.FirstOrDefault(x => x.Type == _orderReportState.SelectedReportPeriodType.Type);

            SelectedDateFrom = _orderReportState.DateFrom;
            SelectedDateTo = _orderReportState.DateTo;

            ServicesString = _orderReportState.ServicesString;

            Email = _orderReportState.Email;
        }

        /// <summary>
        /// Copies every setting, including ids rather than whole discount and department objects,
        /// into the state. It then hands the state to the service and persists it. It is called
        /// only after a successful download or mail request.
        /// </summary>
        private void SaveReportState()
        {
            if (_orderReportState == null)
                _orderReportState = new OrderReportState();

            _orderReportState.SelectedMonthIndex = SelectedMonthIndex;

            _orderReportState.ReportType = SelectedReportType;

            _orderReportState.DateFrom = SelectedDateFrom;
            _orderReportState.DateTo = SelectedDateTo;

            _orderReportState.SelectedReportPeriodType = SelectedReportPeriodType;

            _orderReportState.PdfSelected = PdfSelected;
            _orderReportState.XlsSelected = XlsSelected;

            _orderReportState.ServicesString = ServicesString;
            _orderReportState.SelectedDiscountIds = SelectedDiscounts
                ?.Select(x => x.Id)
                .ToList();
            _orderReportState.SelectedDepartmentIds = SelectedDepartments
                ?.Select(x => x.Id)
                .ToList();

            _orderReportState.Email = Email;

            _orderReportState.SelectedPaymentType = SelectedPaymentType?.Type;

            _reportStateSaveService.ReportState = _orderReportState;
            _reportStateSaveService.SaveState();
        }

        /// <summary>
        /// Runs three checks in order. At least one department must be selected. An empty services
        /// string needs the user's confirmation, and declining aborts. At least one file format
        /// must be chosen. Each failed check shows its own message.
        /// </summary>
        private async Task<bool> CheckReportInfo()
        {
            if (SelectedDepartments == null || !SelectedDepartments.Any())
            {
                await AsyncAlertFromResources(stringKey: "SelectDepartmentString");

                return false;
            }

            // IsNullOrEmpty treats a string of only spaces as filled in, so such input skips the
            // confirmation.
            var serviceStringIsEmpty = string.IsNullOrEmpty(ServicesString);

            if (serviceStringIsEmpty &&
                !await UserInteractionService.ConfirmAsync(GetText("NoServiceInfoInputedConfirmString")))
            {
                return false;
            }

            if (!PdfSelected && !XlsSelected)
            {
                await AsyncAlertFromResources(stringKey: "NoFileTypeSelected");

                return false;
            }

            return true;
        }

        /// <summary>
        /// Rejects a null or empty string, then splits it on commas with trimming. It rejects an
        /// empty split result and stops at the first address that fails IsValidEmail, naming that
        /// address in the alert.
        /// </summary>
        private async Task<TryResult<List<string>>> CheckEmails(string emailsString)
        {
            if (string.IsNullOrEmpty(emailsString))
            {
                await AsyncAlertFromResources(stringKey: "PleaseEnterEmail");

                return TryResult.Unsucceed<List<string>>();
            }

            var mails = emailsString.SplitWithTrim(',');
            if (mails == null || !mails.Any())
            {
                await AsyncAlertFromResources(stringKey: "PleaseEnterEmail");

                return TryResult.Unsucceed<List<string>>();
            }

            foreach (var mail in mails)
            {
                if (!mail.IsValidEmail())
                {
                    await AsyncAlertFromResources(
                        string.Format(Translator.GetText("EmailNotValidString"), mail));

                    return TryResult.Unsucceed<List<string>>();
                }
            }

            return TryResult.Create(true, mails);
        }

        /// <summary>
        /// Both dates are required, and a "to" date earlier than the "from" date is rejected. Equal
        /// dates pass and give a single-day report.
        /// </summary>
        private async Task<bool> CheckDatesPeriodTypeData()
        {
            if (!SelectedDateFrom.HasValue || !SelectedDateTo.HasValue)
            {
                await AsyncAlertFromResources(stringKey: "SelectPeriodDatesString");

                return false;
            }

            if (SelectedDateTo < SelectedDateFrom)
            {
                await AsyncAlertFromResources(stringKey: "WrongPeriodDataString");

                return false;
            }

            // The general checks run only after the period-specific ones pass, so the user sees at
            // most one alert per attempt.
            return await CheckReportInfo().ConfigureAwait(false);
        }

        /// <summary>
        /// Only the month index is checked here, and it is validated before the general report
        /// checks.
        /// </summary>
        private async Task<bool> CheckMonthPeriodTypeData()
        {
            if (!SelectedMonthIndex.HasValue)
            {
                await AsyncAlertFromResources(stringKey: "SelectMonthString");

                return false;
            }

            return await CheckReportInfo().ConfigureAwait(false);
        }

        /// <summary>
        /// Guards the two selections that every later step dereferences without a null check.
        /// </summary>
        private async Task<bool> CheckSelectedTypeAndPeriod()
        {
            if (SelectedReportType == null)
            {
                await AsyncAlertFromResources(stringKey: "SelectReportTypeString");

                return false;
            }

            if (SelectedReportPeriodType == null)
            {
                await AsyncAlertFromResources(stringKey: "SelectReportPeriodTypeString");

                return false;
            }

            return true;
        }

        public List<string> MonthList
        {
            get => _monthList;
            set => SetProperty(ref _monthList, value);
        }

        public int? SelectedMonthIndex
        {
            get => _selectedMonthIndex;
            set => SetProperty(ref _selectedMonthIndex, value);
        }

        /// <summary>
        /// The selected index is read before the month list is rebuilt and written back afterwards,
        /// so the same month stays selected in the new language.
        /// </summary>
        protected override void RefreshLocale()
        {
            base.RefreshLocale();

            var selectedMonthIndex = SelectedMonthIndex;

            InitMonths();

            SelectedMonthIndex = selectedMonthIndex;
        }

        /// <summary>
        /// Contains no await, so it runs to completion synchronously when called. MonthNames in
        /// .NET has a thirteenth, empty entry for twelve-month calendars. The filter drops it, so
        /// positions 0–11 line up with January to December.
        /// </summary>
        private async void InitMonths()
        {
            var dateTimeFormat = DateTimeFormatInfo.GetInstance(Translator.CultureInfo);

            var monthNames =
                dateTimeFormat?
                .MonthNames.Where(x => !string.IsNullOrEmpty(x))
                .Select(x => x.GetFirstUpperCase());

            // If no format info is available, the existing MonthList is kept unchanged.
            if (monthNames != null)
            {
                MonthList = monthNames.ToList();
            }
        }
    }
}
