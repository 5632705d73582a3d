/*
 * Drives the cashbox report settings screen: the user picks PDF or XLS and enters comma-separated
 * e-mail addresses, then either downloads the report or has it mailed. The constructor takes any
 * saved state from the report state service, and Initialize copies it into the bound properties.
 * Both commands run their server work inside the busy wrapper and validate the file type first.
 * After a successful server call, SaveReportState writes the current selections back through the
 * state service, so the next visit starts with them. A downloaded PDF is either saved or shown in
 * the report viewer through a temp file, while XLS is always saved.
 */
using welbeTra.Core.Common.Extensions;
using welbeTra.Core.Common.Models;
using welbeTra.Core.Units.Reports.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using welbeTra.Core.ViewModels.Abstract;
using welbeTra.Core.Resources;
using MvvmCross.Core.ViewModels;
using welbeTra.Core.Units.Reports.DTO;
using welbeTra.Core.Common.Abstractions;
using welbeTra.Core.PlatformAbstractions;
using welbeTra.Core.Units.Reports.API.Abstractions;
using welbeTra.Core.Units.Reports.Services.Abstractions;
using welbeTra.Core.Common.Models.ViewModelParameters;

namespace welbeTra.Core.ViewModels.Reports
{
    public class CashboxAmountReportSettingsViewModel : BaseViewModel
    {
        #region [Props]

        public override string Title => GetText("CashboxReportString");
        private readonly IReportsApiService _reportsApiService;
        private readonly IFilesFetchService _filesFetchService;
        private readonly ISaveFileService _saveFileService;
        private readonly IReportStateService<CashboxReportState> _reportStateSaveService;

        /// <summary>
        /// Holds the recovered or last saved state. It may be null when the service has nothing
        /// stored, and SaveReportState creates it on demand.
        /// </summary>
        private CashboxReportState _cashboxReportState;
        public CashboxReportState CashboxReportState
        {
            get => _cashboxReportState;
            set
            {
                SetProperty(ref _cashboxReportState, value);
            }
        }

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

        private string _email;

        public string Email
        {
            get { return _email; }
            set { SetProperty(ref _email, value); }
        }

        #endregion

        #region [Ctor]

        public CashboxAmountReportSettingsViewModel(IReportsApiService reportsApiService,
                                              IFilesFetchService filesFetchService,
                                              ISaveFileService saveFileService,
                                              IReportStateService<CashboxReportState> reportStateSaveService)
        {
            _reportsApiService = reportsApiService;
            _filesFetchService = filesFetchService;
            _saveFileService = saveFileService;
            _reportStateSaveService = reportStateSaveService;
            // Only stores the service's state object here. PdfSelected, XlsSelected and Email stay
            // at their defaults until Initialize calls RecoverReportSavedState.
            CashboxReportState = _reportStateSaveService.ReportState;
        }
        #endregion

        #region [Methods]



        public override async Task Initialize()
        {
            // Copies the saved selections into the bindable properties so the view shows them.
            RecoverReportSavedState();
        }

        void RecoverReportSavedState()
        {
            // With no saved state the properties keep their defaults (false, false, null).
            if (_cashboxReportState == null)
                return;
            PdfSelected = _cashboxReportState.PdfSelected;
            XlsSelected = _cashboxReportState.XlsSelected;
            Email = _cashboxReportState.Emails;
        }


        #endregion

        #region [Commands]

        public IMvxAsyncCommand ExecuteCommand
        {
            get
            {
                return _executeCommand = _executeCommand ?? new MvvmCross.Core.ViewModels.MvxAsyncCommand(async () =>
                {
                    string savedFileName;
                    // Starts as a failure, so if the file-type check fails the block after the
                    // wrapper does nothing.
                    var serverResult = TryResult.Unsucceed<byte[]>();
                    await ServerCommandWrapperService.ServerCommandWrapperWithBusy(async () =>
                    {
                        bool fileAllowed = await CheckReportInfo();
                        if (fileAllowed)
                        {
                            // PDF wins whenever PdfSelected is true, even if XlsSelected is also
                            // true. For example, both checked gives Pdf, and only XLS checked
                            // gives Xls.
                            var doctorReportData = new GetCashboxesReportData
                            {
                                FileType = PdfSelected ? welbeTra.Core.Units.Reports.Enums.FileTypeEnum.Pdf
                                                        : welbeTra.Core.Units.Reports.Enums.FileTypeEnum.Xls,
                            };
                            serverResult = await GetReportFromServer(doctorReportData);
                        }
                    });

                    // File handling runs after the wrapper has returned, using the bytes captured
                    // in serverResult.
                    if (serverResult.OperationSucceeded)
                    {
                        var fileName = $"{Title}";
                        if (PdfSelected)
                        {
                            //PDF file
                            var ShowDialogResult = await UserInteractionService.ConfirmAsync(Translator.GetText("ReportsActionDialogText"), null,
                                                           Translator.GetText("ReportsActionDialogSave"),
                                                           Translator.GetText("ReportsActionDialogOpen"));
                            // When the confirm result is true the bytes are saved permanently as a
                            // PDF named after Title. Otherwise they go to a temp file, and its
                            // path and Title are passed to ReportViewViewModel for display.
                            var openPreview = ShowDialogResult;
                            if (openPreview)
                            {
                                _saveFileService.SaveFile(serverResult.Result, welbeTra.Core.Units.Reports.Enums.FileTypeEnum.Pdf, fileName);
                            }
                            else
                            {
                                savedFileName = await _saveFileService.SaveTempFile(serverResult.Result);
                                await NavigationService.Navigate<ReportViewViewModel, ViewModelParameter>(
                                   new ViewModelParameter(new OpenReportToViewParameter(savedFileName, fileName)));
                                savedFileName = null;
                            }
                        }
                        else
                        {
                            //XLS file
                            _saveFileService.SaveFile(serverResult.Result, welbeTra.Core.Units.Reports.Enums.FileTypeEnum.Xls, fileName);
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Any unsuccessful fetch is shown to the user as "no data for the current period",
        /// whatever the cause. On success the selections are saved before the report bytes are
        /// wrapped in a successful result.
        /// </summary>
        private async Task<TryResult<byte[]>> GetReportFromServer(GetCashboxesReportData doctorReportData)
        {
            var result = await _filesFetchService.GetCashboxesReport(doctorReportData);
            if (!result.OperationSucceeded)
            {
                await AsyncAlertFromResources("NoDataForCurrentPeriodString");
                return TryResult.Unsucceed<byte[]>();
            }
            else
            {
                SaveReportState();
                return TryResult.Create(true, result.Result.Report);
            }
        }

        /// <summary>
        /// Save report state
        /// </summary>
        private void SaveReportState()
        {
            // Creates the state object the first time a report succeeds when nothing was recovered
            // at construction.
            if (_cashboxReportState == null)
                _cashboxReportState = new CashboxReportState();
            _cashboxReportState.PdfSelected = PdfSelected;
            _cashboxReportState.XlsSelected = XlsSelected;
            _cashboxReportState.Emails = Email;
            // Hands the object back to the service before SaveState, so the service persists these
            // selections and not an older or null state.
            _reportStateSaveService.ReportState = _cashboxReportState;
            _reportStateSaveService.SaveState();
        }


        private async Task<bool> CheckReportInfo()
        {

            // Fails only when neither format is checked. Checking either one, or both, passes.
            if (PdfSelected == false && XlsSelected == false)
            {
                await AsyncAlertFromResources("NoFileTypeSelected");
                return false;
            }

            return true;
        }

        public IMvxAsyncCommand SendToMailCommand
        {
            get
            {
                return _sendToMailCommand = _sendToMailCommand ?? new MvvmCross.Core.ViewModels.MvxAsyncCommand(async () =>
                {
                    await ServerCommandWrapperService.ServerCommandWrapperWithBusy(async () =>
                    {
                        bool fileAllowed = await CheckReportInfo();
                        if (fileAllowed)
                        {
                            // Mailing goes ahead only if every address passes validation.
                            // CheckEmails has already alerted the user on failure.
                            var mailsResult = await CheckEmails(Email);
                            if (mailsResult.OperationSucceeded)
                            {
                                var cashboxReportData = new GetCashboxesReportToMailData
                                {
                                    FileType = PdfSelected ? welbeTra.Core.Units.Reports.Enums.FileTypeEnum.Pdf
                                                        : welbeTra.Core.Units.Reports.Enums.FileTypeEnum.Xls,
                                    Mails = mailsResult.Result
                                };
                                // Mails carries the split and trimmed list from CheckEmails, not
                                // the raw Email text.
                                await GetReportToMail(cashboxReportData);
                            }
                        }
                    });
                });
            }
        }

        /// <summary>
        /// State is persisted only after the server accepts the mail request. A failed response
        /// shows the same no-data alert as a failed download.
        /// </summary>
        private async Task GetReportToMail(GetCashboxesReportToMailData cashboxReportData)
        {
            var responseResult = await _reportsApiService.GetCashboxesToEmail(cashboxReportData);
            if (responseResult.OperationSucceeded)
            {
                SaveReportState();
            }
            else
            {
                await AsyncAlertFromResources("NoDataForCurrentPeriodString");
            }
        }



        private async Task<TryResult<List<string>>> CheckEmails(string emailsString)
        {
            List<string> mails;
            if (string.IsNullOrEmpty(emailsString))
            {
                await AsyncAlertFromResources("PleaseEnterEmail");
                return TryResult.Unsucceed<List<string>>();
            }
            mails = emailsString.SplitWithTrim(',');
            if (mails == null || !mails.Any())
            {
                await AsyncAlertFromResources("PleaseEnterEmail");
                return TryResult.Unsucceed<List<string>>();
            }

            foreach (var email in mails)
            {
                if (email.IsValidEmail() == false)
                {
                    await AsyncAlertFromResources(string.Format(Translator.GetText("EmailNotValidString"), email));
                    return TryResult.Unsucceed<List<string>>();
                }
            }
            return TryResult.Create(true, mails);
        }
        /// <summary>
        /// Lazily created by the SendToMailCommand getter, so every read returns the same command
        /// instance.
        /// </summary>
        MvxAsyncCommand _sendToMailCommand;


        /// <summary>
        /// Lazily created by the ExecuteCommand getter, so bindings share one command instance.
        /// </summary>
        MvxAsyncCommand _executeCommand;

        #endregion

    }
}
