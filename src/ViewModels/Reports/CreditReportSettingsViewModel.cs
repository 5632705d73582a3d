/*
 * Collects the settings for a credit report and turns them into a request for a report file:
 * either a calendar month of the current year, or a custom range between two dates, with PDF or
 * XLS output. The screen state comes from IReportStateService when the view model is built.
 * Initialize fills the month names, picks the Period type and then restores any saved state over
 * those defaults. ExecuteCommand runs the checks in order, builds the request and fetches the file
 * through IFilesFetchService. It then saves or opens the file and writes the screen state back
 * through SaveReportState, so the next visit starts where this one ended.
 */
using System;
using System.Collections.Generic;
using welbeTra.Core.ViewModels.Abstract;
using welbeTra.Core.Units.Reports.Models;
using System.Linq;
using welbeTra.Core.Common.Extensions;
using welbeTra.Core.Units.Profile.Abstractions;
using System.Threading.Tasks;
using welbeTra.Core.Units.Profile.Models;
using welbeTra.Core.Common.Abstractions;
using welbeTra.Core.Units.Reports.DTO;
using welbeTra.Core.Helpers;
using welbeTra.Core.PlatformAbstractions;
using welbeTra.Core.Common.Models;
using welbeTra.Core.Common.Models.ViewModelParameters;
using System.Windows.Input;
using welbeTra.Core.Units.Reports.API.Abstractions;
using welbeTra.Core.Resources;
using welbeTra.Core.Units.Reports.Enums;
using welbeTra.Core.Units.Reports.Services.Abstractions;
using MvvmCross.Core.ViewModels;

namespace welbeTra.Core.ViewModels.Reports
{
    /// <summary>
    /// View model behind the credit report settings screen; all five services arrive through the
    /// constructor and are kept in readonly fields.
    /// </summary>
    public class CreditReportSettingsViewModel : BaseViewModel
    {
        #region ReportPeriodTypes

        /// <summary>
        /// The two period choices offered in the picker. Their names are translated once, when the
        /// view model is created, so they do not follow a later change of language.
        /// </summary>
        private List<ReportPeriodType> _reportPeriodTypes = new List<ReportPeriodType>{
            new ReportPeriodType{
                Name = Translator.GetText("PeriodTypeString"),
                Type = ReportPeriodEnum.Period,
            },
             new ReportPeriodType{
                Name = Translator.GetText("MonthTypeString"),
                Type = ReportPeriodEnum.Month,
            },
        };

        #endregion

        #region Dependencies

        private readonly IFilesFetchService _filesFetchService;
        private readonly IProfileService _profileService;
        private readonly ISaveFileService _saveFileService;
        private readonly IReportsApiService _reportsApiService;
        /// <summary>
        /// Holds the CreditReportState this screen reads at start-up and writes back after a report
        /// is fetched.
        /// </summary>
        private readonly IReportStateService<CreditReportState> _reportStateSaveService;

        #endregion

        #region Constructors

        public CreditReportSettingsViewModel(
            IFilesFetchService filesFetchService,
            IProfileService profileService,
            ISaveFileService saveFileService,
            IReportsApiService reportsApiService,
            IReportStateService<CreditReportState> reportStateSaveService
            )
        {
            _filesFetchService = filesFetchService;
            _profileService = profileService;
            _saveFileService = saveFileService;
            _reportStateSaveService = reportStateSaveService;
            _reportsApiService = reportsApiService;
            // Takes whatever state the service already holds, which may be null on a first visit;
            // RecoverReportSavedState and SaveReportState both handle that null case.
            _reportState = _reportStateSaveService.ReportState;
        }

        #endregion

        #region BaseViewModel

        /// <summary>
        /// Also forms the first part of the file name built after a successful download.
        /// </summary>
        public override string Title => GetText("CreditReport");

        ///<inheritdoc/>
        public async override Task Initialize()
        {
            // All set-up runs inside the busy wrapper, so the screen shows as busy until the
            // months, the default type and the restored state are all in place.
            await ServerCommandWrapperService.ServerCommandWrapperWithBusy(async () =>
            {
                var profile = _profileService.Profile;

                // Months must exist before the restore step below, because the saved
                // SelectedMonthIndex points into this list.
                InitMonths();
                // Default choice for a first visit; the restore step below replaces it when a
                // saved state exists.
                SelectedReportPeriodType = ReportPeriodTypes.FirstOrDefault(x => x.Type == ReportPeriodEnum.Period);
                RecoverReportSavedState();
            });
        }

        #endregion

        #region Methods

        /// <summary>
        /// Copies a saved state back onto the bound properties; with no saved state the defaults
        /// set in Initialize stay.
        /// </summary>
        private void RecoverReportSavedState()
        {
            if (_reportState == null) return;

            SelectedMonthIndex = _reportState.SelectedMonthIndex;
            PdfSelected = _reportState.PdfSelected;
            XlsSelected = _reportState.XlsSelected;
            // The saved type is matched by its Type value against this screen's own list, so the
            // selected item is one of the instances the picker shows.
            SelectedReportPeriodType = ReportPeriodTypes.FirstOrDefault(x => x.Type == _reportState.SelectedReportPeriodType.Type);
            // Setting the dates also updates DisplayDateFrom and DisplayDateTo through their
            // setters, so the pickers show the restored range.
            SelectedDateFrom = _reportState.DateFrom;
            SelectedDateTo = _reportState.DateTo;
            Email = _reportState.Email;
        }

        /// <summary>
        /// Copies the current choices into the state object and asks the service to store it. A new
        /// state object is created the first time, then handed to the service so later reads get
        /// the same object.
        /// </summary>
        private void SaveReportState()
        {
            if (_reportState == null) _reportState = new CreditReportState();

            _reportState.SelectedMonthIndex = SelectedMonthIndex;
            _reportState.DateFrom = SelectedDateFrom;
            _reportState.DateTo = SelectedDateTo;
            _reportState.SelectedReportPeriodType = SelectedReportPeriodType;
            _reportState.PdfSelected = PdfSelected;
            _reportState.XlsSelected = XlsSelected;
            _reportState.Email = Email;
            _reportStateSaveService.ReportState = _reportState;
            // SaveState is called only after the object has been handed back to the service in the
            // line above, so the service stores the updated copy.
            _reportStateSaveService.SaveState();
        }

        /// <summary>
        /// Fills MonthList with the month names of the translator's culture, each starting with a
        /// capital letter.
        /// </summary>
        private async void InitMonths()
        {
            var monthsInfo = System.Globalization.DateTimeFormatInfo.GetInstance(Translator.CultureInfo);
            if (monthsInfo == null) return;

            // For twelve-month calendars MonthNames has thirteen entries and the last is empty;
            // dropping empty names leaves the twelve months. That keeps each index equal to the
            // month number minus one.
            var monthsList = monthsInfo.MonthNames
                                       .Where(x => !String.IsNullOrEmpty(x))
                                       .Select(x => StringExtension.GetFirstUpperCase(x));
            MonthList = monthsList.ToList();
        }

        #endregion

        #region Properties

        private int? _selectedMonthIndex;
        /// <summary>
        /// Zero-based index into MonthList, so 0 is the first month and 11 the last; null means no
        /// month is chosen, which CheckMonthPeriodTypeData rejects.
        /// </summary>
        public int? SelectedMonthIndex
        {
            get
            {
                return _selectedMonthIndex;
            }
            set
            {
                if (SetProperty(ref _selectedMonthIndex, value))
                {
                }
            }
        }

        private List<string> _monthList;
        public List<string> MonthList
        {
            get
            {
                return _monthList;
            }
            set
            {
                if (SetProperty(ref _monthList, value))
                {
                }
            }
        }

        private MvxCommand _editSelectedDateFromCommand;
        /// <summary>
        /// Created on first use and cached in the field. Each run closes the 'to' calendar and
        /// flips the 'from' calendar, so at most one of the two is open.
        /// </summary>
        public ICommand EditSelectedDateFromCommand =>
            _editSelectedDateFromCommand ?? (_editSelectedDateFromCommand = new MvxCommand(async () =>
            {
                ShowOpenCalendarTo = false;
                ShowOpenCalendarFrom = !ShowOpenCalendarFrom;

            }));

        private CreditReportState _reportState;
        /// <summary>
        /// Exposes the state object taken from the state service; SaveReportState changes the field
        /// directly rather than going through this setter.
        /// </summary>
        public CreditReportState ReportState
        {
            get
            {
                return _reportState;
            }
            set
            {
                if (SetProperty(ref _reportState, value))
                {
                }
            }
        }

        private ReportPeriodType _selectedReportPeriodType;
        /// <summary>
        /// Selected report type.
        /// </summary>
        public ReportPeriodType SelectedReportPeriodType
        {
            get
            {
                return _selectedReportPeriodType;
            }
            set
            {
                // Choosing the month type closes both date calendars first, since the date pickers
                // take no part in a month report.
                if (value != null && value.Type == ReportPeriodEnum.Month)
                {
                    ShowOpenCalendarFrom = false;
                    ShowOpenCalendarTo = false;
                }
                if (SetProperty(ref _selectedReportPeriodType, value))
                {
                }
            }
        }

        /// <summary>
        /// Available report types.
        /// </summary>
        public List<ReportPeriodType> ReportPeriodTypes
        {
            get
            {
                return _reportPeriodTypes;
            }
            set
            {
                if (SetProperty(ref _reportPeriodTypes, value))
                {
                }
            }
        }

        private DateTime? _selectedDateFrom;
        /// <summary>
        /// Chosen date from.
        /// </summary>
        public DateTime? SelectedDateFrom
        {
            get
            {
                return _selectedDateFrom;
            }
            set
            {
                // DisplayDateFrom is set on every assignment, even when the value is unchanged, so
                // the picker always shows the chosen 'from' date.
                SetProperty(ref _selectedDateFrom, value);
                DisplayDateFrom = value;
            }
        }

        private DateTime? _selectedDateTo;
        /// <summary>
        /// Chosen date to.
        /// </summary>
        public DateTime? SelectedDateTo
        {
            get
            {
                return _selectedDateTo;
            }
            set
            {
                // Same mirroring for the 'to' date into DisplayDateTo.
                SetProperty(ref _selectedDateTo, value);
                DisplayDateTo = value;
            }
        }

        private DateTime? _displayDateFrom;
        /// <summary>
        /// DateFrom, which displays on picker.
        /// </summary>
        public DateTime? DisplayDateFrom
        {
            get
            {
                return _displayDateFrom;
            }
            set
            {
                if (SetProperty(ref _displayDateFrom, value))
                {
                }
            }
        }

        private DateTime? _displayDateTo;
        /// <summary>
        /// DateTo, which displays on picker.
        /// </summary>
        public DateTime? DisplayDateTo
        {
            get
            {
                return _displayDateTo;
            }
            set
            {
                if (SetProperty(ref _displayDateTo, value))
                {
                }
            }
        }

        private bool _showOpenCalendarFrom;
        /// <summary>
        /// Whether the 'from' date calendar is open; EditSelectedDateFromCommand toggles it, and
        /// choosing the month type closes it.
        /// </summary>
        public bool ShowOpenCalendarFrom
        {
            get
            {
                return _showOpenCalendarFrom;
            }
            set
            {
                if (SetProperty(ref _showOpenCalendarFrom, value))
                {
                }
            }
        }

        private bool _showOpenCalendarTo;
        public bool ShowOpenCalendarTo
        {
            get
            {
                return _showOpenCalendarTo;
            }
            set
            {
                if (SetProperty(ref _showOpenCalendarTo, value))
                {
                }
            }
        }

        private bool _pdfSelected;
        /// <summary>
        /// PDF and XLS may both be on. The request then asks for PDF, because PdfSelected is tested
        /// first when FileType is set.
        /// </summary>
        public bool PdfSelected
        {
            get
            {
                return _pdfSelected;
            }
            set
            {
                if (SetProperty(ref _pdfSelected, value))
                {
                }
            }
        }

        private bool _xlsSelected;
        public bool XlsSelected
        {
            get
            {
                return _xlsSelected;
            }
            set
            {
                if (SetProperty(ref _xlsSelected, value))
                {
                }
            }
        }

        private string _email;
        /// <summary>
        /// Saved and restored with the rest of the report state.
        /// </summary>
        public string Email
        {
            get
            {
                return _email;
            }
            set
            {
                if (SetProperty(ref _email, value))
                {
                }
            }
        }

        /// <summary>
        /// First check in ExecuteCommand; it stops the run with an alert if no period type is
        /// chosen.
        /// </summary>
        private async Task<bool> CheckSelectedPeriod()
        {
            /* Selected period */
            if (SelectedReportPeriodType == null)
            {
                await AsyncAlertFromResources("SelectReportPeriodTypeString");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Shared last step of both period checks: at least one file type must be ticked.
        /// </summary>
        private async Task<bool> CheckReportInfo()
        {
            // Check chosen file type
            if (!PdfSelected && !XlsSelected)
            {
                await AsyncAlertFromResources("NoFileTypeSelected");
                return false;
            }

            return true;
        }

        private async Task<TryResult<List<string>>> CheckEmails(String emailsString)
        {
            if (String.IsNullOrEmpty(emailsString))
            {
                await AsyncAlertFromResources("PleaseEnterEmail");
                return TryResult.Unsucceed<List<string>>();
            }

            var emailsArray = emailsString.SplitWithTrim(',');
            if (emailsArray == null || !emailsArray.Any())
            {
                await AsyncAlertFromResources("PleaseEnterEmail");
                return TryResult.Unsucceed<List<string>>();
            }

            foreach (var item in emailsArray)
            {
                if (!item.IsValidEmail())
                {
                    await AsyncAlertFromResources(String.Format(Translator.GetText("EmailNotValidString"), item));
                    return TryResult.Unsucceed<List<string>>();
                }
            }

            return TryResult.Create<List<string>>(true, emailsArray);
        }

        /// <summary>
        /// Checks the custom-range mode. Both dates are needed, and 'to' may equal 'from' but may
        /// not come before it. After that the file type check runs.
        /// </summary>
        private async Task<bool> CheckDatesPeriodTypeData()
        {
            // If user didn't choose 'from' or 'to'
            if (!SelectedDateFrom.HasValue || !SelectedDateTo.HasValue)
            {
                await AsyncAlertFromResources("SelectPeriodDatesString");
                return false;
            }

            // If 'to' is earlier than 'from'.
            if (SelectedDateTo.Value < SelectedDateFrom.Value)
            {
                await AsyncAlertFromResources("WrongPeriodDataString");
                return false;
            }

            return await CheckReportInfo();
        }

        /// <summary>
        /// Checks month mode: a month must be chosen, then the file type check runs.
        /// </summary>
        private async Task<bool> CheckMonthPeriodTypeData()
        {
            if (!SelectedMonthIndex.HasValue)
            {
                await AsyncAlertFromResources("SelectMonthString");
                return false;
            }

            return await CheckReportInfo();
        }

        #endregion

        #region Execute Command

        private MvxAsyncCommand _executeCommand;
        /// <summary>
        /// Created on first use and cached. It validates and fetches inside the busy wrapper, then
        /// handles the downloaded file outside it, so the save-or-open dialog is not covered by the
        /// busy indicator.
        /// </summary>
        public IMvxAsyncCommand ExecuteCommand => _executeCommand ?? (
                                                               _executeCommand = new MvxAsyncCommand(
                                                                   async () =>
                                                                   {
                                                                       // Starts as a failure, so any check that returns
                                                                       // early inside the wrapper leaves it failed, and
                                                                       // nothing after the wrapper is saved or opened.
                                                                       TryResult<byte[]> serverResult = TryResult
                                                                           .Unsucceed<byte[]>();
                                                                       await
                                                                           ServerCommandWrapperService.
                                                                               ServerCommandWrapperWithBusy(
                                                                                   async () =>
                                                                                   {
                                                                                       if (!await CheckSelectedPeriod())
                                                                                           return;
                                                                                       // Placeholders for the range; each period branch
                                                                                       // below overwrites both.
                                                                                       DateTime startDateTime = DateTime.Today;
                                                                                       DateTime endDateTime = DateTime.Today;


                                                                                       // The two branches below are separate tests on Type,
                                                                                       // so only the one that matches the selected type
                                                                                       // runs.
                                                                                       if (SelectedReportPeriodType
                                                                                               .Type ==
                                                                                           ReportPeriodEnum.Month)
                                                                                       {
                                                                                           //If go for report month type
                                                                                           if (!await
                                                                                               CheckMonthPeriodTypeData
                                                                                               ())
                                                                                               return;
                                                                                           // Month index plus one gives the month number,
                                                                                           // always in the current year. For example, index 1
                                                                                           // gives the first day of the second month at
                                                                                           // midnight.
                                                                                           startDateTime =
                                                                                               new DateTime(
                                                                                                   DateTime.Today.Year,
                                                                                                   SelectedMonthIndex
                                                                                                           .Value + 1, 1);
                                                                                           // End is one second before the first day of the next
                                                                                           // month. For index 1 that is the last day of the
                                                                                           // second month, leap years included, at 23:59:59.
                                                                                           // For index 11 it rolls to January of next year, so
                                                                                           // the end is December 31 at 23:59:59.
                                                                                           endDateTime =
                                                                                               new DateTime(
                                                                                                       (SelectedMonthIndex.Value == 11) ? DateTime.Today.Year + 1 : DateTime.Today.Year,
                                                                                                       (SelectedMonthIndex.Value == 11) ? 1 : SelectedMonthIndex.Value + 2, 1).AddSeconds(-1);

                                                                                           // The computed range is written back to the date
                                                                                           // properties. The file name and the saved state then
                                                                                           // show the real month bounds, and the pickers show
                                                                                           // them too.
                                                                                           this.SelectedDateFrom = startDateTime;
                                                                                           this.SelectedDateTo = endDateTime;
                                                                                       }

                                                                                       if (SelectedReportPeriodType.Type ==
                                                                                           ReportPeriodEnum.Period)
                                                                                       {
                                                                                           // If go for report period type
                                                                                           if (!await
                                                                                               CheckDatesPeriodTypeData())
                                                                                               return;
                                                                                           // Custom range covers whole days: 'from' at midnight
                                                                                           // and 'to' at 23:59:59. Picking the same day for
                                                                                           // both asks for that single full day.
                                                                                           startDateTime = SelectedDateFrom.Value.Date;
                                                                                           endDateTime = SelectedDateTo.Value.Date.AddHours(23).AddMinutes(59).AddSeconds(59);
                                                                                       }

                                                                                       // Both bounds are converted to universal time before
                                                                                       // DateTimeInUtcMilliseconds turns them into the
                                                                                       // numbers the request carries.
                                                                                       var creditReportData =
                                                                                           new GetCreditReportData
                                                                                           {
                                                                                               DateStart = startDateTime.ToUniversalTime().DateTimeInUtcMilliseconds(),
                                                                                               DateEnd = endDateTime.ToUniversalTime().DateTimeInUtcMilliseconds(),
                                                                                               FileType = this.PdfSelected ? FileTypeEnum.Pdf : FileTypeEnum.Xls
                                                                                           };
                                                                                       // On a failed fetch GetReportFromServer has already
                                                                                       // shown its alert, so the code after the wrapper
                                                                                       // just skips.
                                                                                       serverResult = await GetReportFromServer(creditReportData);
                                                                                   });
                                                                       // Reached only when every check passed and the
                                                                       // server returned a report.
                                                                       if (serverResult.OperationSucceeded)
                                                                       {
                                                                           // File name built from Title and both dates in
                                                                           // dd.MM.yyyy form; in month mode these are the
                                                                           // bounds set above.
                                                                           var reportName =
                                                                               $"{Title} - ({SelectedDateFrom:dd.MM.yyyy} - {SelectedDateTo:dd.MM.yyyy})";

                                                                           if (PdfSelected)
                                                                           {
                                                                               // For PDF the user chooses between saving the file
                                                                               // and viewing it in the app.
                                                                               var pdfSelectedFromDialog = await
                                                                                   UserInteractionService.ConfirmAsync(
                                                                                       Translator.GetText("ReportsActionDialogText"), null,
                                                                                       Translator.GetText("ReportsActionDialogSave"),
                                                                                       Translator.GetText("ReportsActionDialogOpen"), true);

                                                                               // True from the dialog means the save button was
                                                                               // chosen.
                                                                               if (pdfSelectedFromDialog)
                                                                               {
                                                                                    _saveFileService.SaveFile(serverResult.Result,
                                                                                        FileTypeEnum.Pdf, reportName);
                                                                               }
                                                                               else
                                                                               {
                                                                                   // Viewing needs a file on disk, so the bytes go to a
                                                                                   // temporary file whose name is passed to the viewer.
                                                                                   var saveTempFileName =
                                                                                       await
                                                                                           _saveFileService.
                                                                                               SaveTempFile(
                                                                                                   serverResult.Result);

                                                                                    // Opens ReportViewViewModel with the temporary file
                                                                                    // name and the report name.
                                                                                    await NavigationService.Navigate<ReportViewViewModel, ViewModelParameter>(
                                                                                     new ViewModelParameter(
                                                                                         new OpenReportToViewParameter(saveTempFileName, reportName)));
                                                                               }

                                                                           }
                                                                           else
                                                                           {
                                                                               // Without PDF the only way to get here is with XLS
                                                                               // ticked, so the bytes are saved as an XLS file.
                                                                               _saveFileService.SaveFile(
                                                                                   serverResult.Result,
                                                                                   FileTypeEnum.Xls, reportName);
                                                                           }
                                                                           // Stores the state again after the file has been
                                                                           // handled; GetReportFromServer has already stored it
                                                                           // once on success.
                                                                           SaveReportState();
                                                                       }
                                                                   })
            );

        /// <summary>
        /// Asks the service for the report bytes and wraps them in a TryResult. A failed call shows
        /// the no-data alert and returns a failure; a successful one saves the screen state first.
        /// </summary>
        private async Task<TryResult<byte[]>> GetReportFromServer(GetCreditReportData creditReportData)
        {
            byte[] file = null;
            var result = await _filesFetchService.GetCreditReport(creditReportData);
            
            // Any failure from the service, whatever its cause, is shown to the user with the same
            // no-data message.
            if (!result.OperationSucceeded)
            {
                await AsyncAlertFromResources("NoDataForCurrentPeriodString");
                return TryResult.Unsucceed<byte[]>();
            }

            SaveReportState();
            // The file bytes come from the Report member of the service result.
            file = result.Result.Report;
            return TryResult.Create<byte[]>(true, file);
        }
        #endregion
    }
}
