/*
 * Drives a screen that asks the server for a services report, either as a file or by email.
 * Initialize loads the departments for the profile's department ids, builds the localized month
 * list and sets the default period and report type, then overlays any persisted state. Both
 * commands check the period type first. They then validate the chosen period and the shared
 * selections, turn the period into a start and end sent as UTC milliseconds, and call the matching
 * service. The user's settings are written back through the report-state service only after a
 * successful server call, so the next visit restores the last settings that produced a report.
 * Each check shows a resource alert and stops at the first failure.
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
	public class ServicesReportSettingsViewModel : BaseViewModel
	{
		private readonly IFilesFetchService _filesFetchService;
		private readonly IProfileService _profileService;
		private readonly ISaveFileService _saveFileService;
		private readonly IDepartmentCacheService _departmentCacheService;
		private readonly IReportsApiService _reportsApiService;
		/// <summary>
		/// Holds the persisted settings; its ReportState is read once in the constructor and
		/// replaced and saved in SaveReportState.
		/// </summary>
		private readonly IReportStateService<ServicesReportState> _reportStateSaveService;

		public ServicesReportSettingsViewModel(IFilesFetchService filesFetchService,
		                                       IProfileService profileService,
		                                       ISaveFileService saveFileService,
		                                       IDepartmentCacheService departmentCacheService,
                                               IReportsApiService reportsApiService,
		                                       IReportStateService<ServicesReportState> reportStateSaveService)
		{
			_filesFetchService = filesFetchService;
			_profileService = profileService;
			_saveFileService = saveFileService;
			_reportStateSaveService = reportStateSaveService;
			_departmentCacheService = departmentCacheService;
			_reportsApiService = reportsApiService;
			// Captured before Initialize runs and null when nothing was saved yet, in which case
			// RecoverReportSavedState leaves the defaults in place.
			_servicesReportState = _reportStateSaveService.ReportState;
		}

		public override async Task Initialize()
		{
			// Departments must be loaded before RecoverReportSavedState, because restoring the
			// selection filters this list by saved ids; the defaults are set first so saved values
			// can override them.
			await ServerCommandWrapperService.ServerCommandWrapperWithBusy(async () =>
			{
				var profile = _profileService.Profile;

				Departments = await _departmentCacheService.GetDepartmentsForReport(profile.DepartmentIds);

				InitMonths();

				SelectedReportPeriodType = ReportPeriodTypes.FirstOrDefault(x => x.Type == ReportPeriodEnum.Period);
				SelectedReportType = ReportTypes.FirstOrDefault(x => x.Type == ReportTypeEnum.Simple);

				RecoverReportSavedState();
			});
		}

		public override string Title => GetText("ServicesReport");
				#region Properties

		/// <summary>
		/// Names are translated once when the view model is built; RefreshLocale in this class
		/// rebuilds only the month names, not these lists.
		/// </summary>
		private List<ReportPeriodType> _reportPeriodTypes = new List<ReportPeriodType>
		{
			new ReportPeriodType { Name = Translator.GetText("PeriodTypeString"), Type = ReportPeriodEnum.Period },
			new ReportPeriodType { Name = Translator.GetText("MonthTypeString"), Type = ReportPeriodEnum.Month }
		};

		private List<ReportType> _reportTypes = new List<ReportType>
		{
			new ReportType { Type = ReportTypeEnum.Simple, Name = Translator.GetText("SimpleReportTypeString")},
			new ReportType { Type = ReportTypeEnum.Full, Name = Translator.GetText("FullReportTypeString")},
		};

		/// <summary>
		/// Entries are matched by their Type value rather than by reference, so a stored object
		/// still maps to one of the current list instances. Saved department ids that are no longer
		/// in Departments are dropped, and a null id list leaves the selection as it was. Dates go
		/// through the SelectedDate setters, so the display dates follow.
		/// </summary>
		private void RecoverReportSavedState()
		{
			if (_servicesReportState == null) return;

			SelectedReportType = ReportTypes.FirstOrDefault(x => _servicesReportState.ReportType.Type == x.Type);

			SelectedMonthIndex = _servicesReportState.SelectedMonthIndex;

			if (_servicesReportState.SelectedDepartmentIds != null)
				SelectedDepartments = Departments.Where(x => _servicesReportState.SelectedDepartmentIds.Contains(x.Id)).ToList();

			PdfSelected = _servicesReportState.PdfSelected;
			XlsSelected = _servicesReportState.XlsSelected;

			SelectedReportPeriodType = ReportPeriodTypes.FirstOrDefault(x => x.Type == _servicesReportState.SelectedReportPeriodType.Type);

			SelectedDateFrom = _servicesReportState.DateFrom;
			SelectedDateTo = _servicesReportState.DateTo;

			Email = _servicesReportState.Email;
		}

		/// <summary>
		/// Creates the state object on first save, then copies every setting; departments are
		/// stored as ids and matched again against the freshly loaded list on recovery.
		/// </summary>
		private void SaveReportState()
		{
			if (_servicesReportState == null)
				_servicesReportState = new ServicesReportState();

			_servicesReportState.ReportType = SelectedReportType;
			_servicesReportState.SelectedMonthIndex = SelectedMonthIndex;
			_servicesReportState.DateFrom = SelectedDateFrom;
			_servicesReportState.DateTo = SelectedDateTo;
			_servicesReportState.SelectedReportPeriodType = SelectedReportPeriodType;
			_servicesReportState.PdfSelected = PdfSelected;
			_servicesReportState.XlsSelected = XlsSelected;
			_servicesReportState.SelectedDepartmentIds = SelectedDepartments?.Select(x => x.Id).ToList();
			_servicesReportState.Email = Email;

			_reportStateSaveService.ReportState = _servicesReportState;
			_reportStateSaveService.SaveState();
		}

		/// <summary>
		/// The month index is kept across the rebuild and set again after the new list is assigned,
		/// so it points at the same month in the new language.
		/// </summary>
		protected override void RefreshLocale()
		{
			base.RefreshLocale();

			var selectedMonth = SelectedMonthIndex;

			InitMonths();

			SelectedMonthIndex = selectedMonth;
		}

		private int? _selectedMonthIndex;

		/// <summary>
		/// DateTimeFormatInfo.MonthNames has a thirteenth entry that is empty in twelve-month
		/// calendars; dropping empty names leaves index 0 as January, which the commands rely on
		/// when they add 1 to get the month number.
		/// </summary>
		private async void InitMonths()
		{
			var dfi = DateTimeFormatInfo.GetInstance(Translator.CultureInfo);

			if (dfi == null) return;

			var months = dfi.MonthNames.Where(x => !string.IsNullOrEmpty(x)).Select(x => x.GetFirstUpperCase());

			MonthList = months.ToList();
		}

		/// <summary>
		/// Zero-based index into MonthList; null means no month is chosen, which
		/// CheckMonthPeriodTypeData rejects.
		/// </summary>
		public int? SelectedMonthIndex
		{
			get => _selectedMonthIndex;
			set => SetProperty(ref _selectedMonthIndex, value);
		}

		private List<string> _monthList;
		public List<string> MonthList
		{
			get => _monthList;
			set => SetProperty(ref _monthList, value);
		}

		private MvxCommand _editSelectedDateFromCommand;
		/// <summary>
		/// Toggles the start-date calendar and always closes the end-date one, so at most one
		/// calendar is open.
		/// </summary>
		public ICommand EditSelectedDateFromCommand
		{
			get
			{
				return _editSelectedDateFromCommand ?? (_editSelectedDateFromCommand = new MvxCommand(async () =>
				{
					ShowOpenCalendarTo = false;

					ShowOpenCalendarFrom = !ShowOpenCalendarFrom;
				}));
			}
		}

		private ReportPeriodType _selectedReportPeriodType;
		/// <summary>
		/// Choosing Month closes both calendars, because dates are not picked in that mode; this
		/// runs before SetProperty, even when the value does not change.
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

		private ReportType _selectedReportType;
		public ReportType SelectedReportType
		{
			get => _selectedReportType;
			set => SetProperty(ref _selectedReportType, value);
		}
		public List<ReportType> ReportTypes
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

		private List<ReportDepartmentView> _selectedDepartments;
		public List<ReportDepartmentView> SelectedDepartments
		{
			get => _selectedDepartments;
			set => SetProperty(ref _selectedDepartments, value);
		}

		private ServicesReportState _servicesReportState;
		public ServicesReportState ServicesReportState
		{
			get => _servicesReportState;
			set => SetProperty(ref _servicesReportState, value);
		}

		private DateTime? _selectedDateFrom;
		/// <summary>
		/// Every assignment is mirrored into DisplayDateFrom; ExecuteCommand assigns the computed
		/// month range here, so the display and the report title show it.
		/// </summary>
		public DateTime? SelectedDateFrom
		{
			get => _selectedDateFrom;
			set
			{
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

		private bool _showOpenCalendarFrom;
		public bool ShowOpenCalendarFrom
		{
			get => _showOpenCalendarFrom;
			set => SetProperty(ref _showOpenCalendarFrom, value);
		}

		private MvxCommand _editSelectedDateToCommand;
		/// <summary>
		/// Toggles the end-date calendar and always closes the start-date one.
		/// </summary>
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

		private DateTime? _selectedDateTo;
		public DateTime? SelectedDateTo
		{
			get => _selectedDateTo;
			set
			{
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

		private bool _pdfSelected;
		/// <summary>
		/// PDF and XLS are independent flags; CheckReportInfo requires at least one, and when both
		/// are set the requests and file handling use PDF.
		/// </summary>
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
		/// <summary>
		/// Comma-separated list of addresses, parsed and validated by CheckEmails only in the email
		/// path.
		/// </summary>
		public string Email
		{
			get => _email;
			set => SetProperty(ref _email, value);
		}

		#endregion

		#region Commands

		#region Check data

		/// <summary>
		/// Checked after the period-specific rules: departments first, then file type, and only the
		/// first failure is shown.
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
		/// Rejects empty input or an empty split result with the same alert, then stops at the
		/// first address that fails IsValidEmail. On success the split list is returned as the
		/// recipients.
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
					// The translated text is used as a format string with the rejected address as
					// its argument.
					await AsyncAlertFromResources(string.Format(Translator.GetText("EmailNotValidString"), email));

					return TryResult.Unsucceed<List<string>>();
				}
			}

			return TryResult.Create(true, emails);
		}

		/// <summary>
		/// Both dates are required and the end may equal the start but not precede it; for example
		/// 05.03 to 05.03 passes, while 06.03 to 05.03 shows WrongPeriodDataString.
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

			var reportCheck = await CheckReportInfo();

			if (!reportCheck) return false;

			return true;
		}

		/// <summary>
		/// Month mode needs only the index, because the commands always take the year from today's
		/// date.
		/// </summary>
		private async Task<bool> CheckMonthPeriodTypeData()
		{
			if (!SelectedMonthIndex.HasValue)
			{
				await AsyncAlertFromResources("SelectMonthString");

				return false;
			}

			var reportCheck = await CheckReportInfo();

			if (!reportCheck) return false;

			return true;
		}

		/// <summary>
		/// Runs first in both commands, because both read SelectedReportPeriodType.Type right after
		/// it.
		/// </summary>
		private async Task<bool> CheckSelectedPeriod()
		{
			if (SelectedReportPeriodType == null)
			{
				await AsyncAlertFromResources("SelectReportPeriodTypeString");

				return false;
			}

			return true;
		}

		#endregion

		#region Execute command for open report in app

		private IMvxAsyncCommand _executeCommand;
		public IMvxAsyncCommand ExecuteCommand
		{
			get
			{
				return _executeCommand ?? (_executeCommand = new MvxAsyncCommand(async () =>
				{
					// Starts as a failure, so any early return inside the busy wrapper, such as a
					// failed check, skips the file handling below.
					var serverResult = TryResult.Unsucceed<byte[]>();

					await ServerCommandWrapperService.ServerCommandWrapperWithBusy(async () =>
					{
						var checkResult = await CheckSelectedPeriod();

						if (!checkResult) return;

						// Replaced by one of the two branches; if the period type is neither, a
						// range on today's date is sent.
						var dateFrom = DateTime.Today;
						var dateTo = DateTime.Today;

						if (SelectedReportPeriodType.Type == ReportPeriodEnum.Month)
						{
							var checkMonthData = await CheckMonthPeriodTypeData();

							if (!checkMonthData) return;

							dateFrom = new DateTime(DateTime.Today.Year, SelectedMonthIndex.Value + 1, 1);
							// Month mode sends the whole month as one range: start is the first
							// day, end is the first day of the next month minus one second. For
							// index 11 (December), the next month is January of the following
							// year. Example: index 1 in 2024 gives 2024-02-01 00:00:00 to
							// 2024-02-29 23:59:59, as the email path does.
							dateTo = new DateTime((SelectedMonthIndex.Value == 11 ? DateTime.Today.Year + 1 : DateTime.Today.Year),
												  (SelectedMonthIndex.Value == 11 ? 1 : SelectedMonthIndex.Value + 2), 1).AddSeconds(-1);

							// Writing the month range back lets the title below show it and lets
							// SaveReportState persist it.
							SelectedDateFrom = dateFrom;
							SelectedDateTo = dateTo;
						}

						if (SelectedReportPeriodType.Type == ReportPeriodEnum.Period)
						{
							var checkPeriodData = await CheckDatesPeriodTypeData();

							if (!checkPeriodData) return;

							dateFrom = SelectedDateFrom.Value.Date;
							// The end of a custom range is set to 23:59:59 of the chosen day, as in
							// the email path.
							dateTo = SelectedDateTo.Value.Date.AddHours(23).AddMinutes(59).AddSeconds(59);
						}

						// FileType is PDF whenever PdfSelected is true, even if XLS is also
						// selected.
						var servicesReportData = new GetServicesReportData
						                         {
							                         DateStart = DateConvertor.DateTimeInUtcMilliseconds(dateFrom),
							                         DateEnd = DateConvertor.DateTimeInUtcMilliseconds(dateTo),
							                         DepartmentIds = SelectedDepartments?.Select(x => x.Id).ToList(),
							                         FileType =  PdfSelected ? FileTypeEnum.Pdf : FileTypeEnum.Xls
						                         };

						serverResult = await GetReportFromServer(servicesReportData);
					});

					// File handling runs only after the busy wrapper has finished, and only when
					// the fetch succeeded.
					if (serverResult.OperationSucceeded)
					{
						var departmnetsString = string.Join(", ", SelectedDepartments.Select(x => x.Name));

						// Example: departments A and B with February 2024 give "<Title> - A, B
						// (01.02.2024 - 29.02.2024)".
						var title = $"{Title} - {departmnetsString} ({SelectedDateFrom:dd.MM.yyyy} - {SelectedDateTo:dd.MM.yyyy})";

						if (PdfSelected)
						{
							var openOrSave = await UserInteractionService.ConfirmAsync(
								Translator.GetText("ReportsActionDialogText"),
								null,
								Translator.GetText("ReportsActionDialogSave"),
								Translator.GetText("ReportsActionDialogOpen"));

							// A true answer is the Save button and stores the PDF under the title;
							// otherwise the bytes go to a temp file whose path is passed to the
							// report viewer.
							if (openOrSave)
								_saveFileService.SaveFile(serverResult.Result, FileTypeEnum.Pdf, title);
							else
							{
								var filePath = await _saveFileService.SaveTempFile(serverResult.Result);

								await NavigationService.Navigate<ReportViewViewModel, ViewModelParameter>(new ViewModelParameter(
									new OpenReportToViewParameter(filePath, title)));
							}
						}
						else
						{
							// XLS output is always saved, with no save-or-open choice.
							_saveFileService.SaveFile(serverResult.Result, FileTypeEnum.Xls, title);
						}
					}
				}));
			}
		}

		/// <summary>
		/// Any failed fetch shows the same no-data alert and returns a failure, so ExecuteCommand
		/// does no file handling. On success the state is saved before the bytes are returned.
		/// </summary>
		private async Task<TryResult<byte[]>> GetReportFromServer(GetServicesReportData servicesReportData)
		{
			byte[] bytesArray = null;

			// Exactly one of the two branches runs for a known report type. SelectedReportType
			// defaults to Simple in Initialize when no saved state sets it.
			if (SelectedReportType.Type == ReportTypeEnum.Simple)
			{
				var simpleReportResult = await _filesFetchService.GetServicesReport(servicesReportData);

				if (!simpleReportResult.OperationSucceeded)
				{
					await AsyncAlertFromResources("NoDataForCurrentPeriodString");
					return TryResult.Unsucceed<byte[]>();
				}

				bytesArray = simpleReportResult.Result.Report;
			}

			if (SelectedReportType.Type == ReportTypeEnum.Full)
			{
				var simpleReportResult = await _filesFetchService.GetServicesDetailReport(servicesReportData);

				if (!simpleReportResult.OperationSucceeded)
				{
					await AsyncAlertFromResources("NoDataForCurrentPeriodString");
					return TryResult.Unsucceed<byte[]>();
				}

				bytesArray = simpleReportResult.Result.Report;
			}

			SaveReportState();

			return TryResult.Create(true, bytesArray);
		}

		#endregion

		#region Execute command for send services report to email

		private IMvxAsyncCommand _sendToMailCommand;
		public IMvxAsyncCommand SendToMailCommand
		{
			get
			{
				// Follows ExecuteCommand's checks and date math, then validates the emails last,
				// so period, department and format errors are shown first. Unlike ExecuteCommand,
				// it does not write the month range back into the selected dates.
				return _sendToMailCommand ?? (_sendToMailCommand = new MvxAsyncCommand(async () =>
				{
					await ServerCommandWrapperService.ServerCommandWrapperWithBusy(async () =>
					{
						var result = await CheckSelectedPeriod();

						if (!result) return;

						var dateFrom = DateTime.Today;
						var dateTo = DateTime.Today;

						if (SelectedReportPeriodType.Type == ReportPeriodEnum.Month)
						{
							var checkMonthData = await CheckMonthPeriodTypeData();

							if (!checkMonthData) return;


							dateFrom = new DateTime(DateTime.Today.Year, SelectedMonthIndex.Value + 1, 1);
							dateTo = new DateTime((SelectedMonthIndex.Value == 11 ? DateTime.Today.Year + 1 : DateTime.Today.Year),
												  (SelectedMonthIndex.Value == 11 ? 1 : SelectedMonthIndex.Value + 2), 1).AddSeconds(-1);
						}

						if (SelectedReportPeriodType.Type == ReportPeriodEnum.Period)
						{
							var checkPeriodData = await CheckDatesPeriodTypeData();

							if (!checkPeriodData) return;

							dateFrom = SelectedDateFrom.Value.Date;
							dateTo = SelectedDateTo.Value.Date.AddHours(23).AddMinutes(59).AddSeconds(59);
						}

						// The parsed list, not the raw Email text, becomes the recipients of the
						// request.
						var checkEmails = await CheckEmails(Email);

						if (!checkEmails.OperationSucceeded) return;

						var servicesReportData = new GetServicesReportToMailData
						                      {
							                      DateStart = DateConvertor.DateTimeInUtcMilliseconds(dateFrom),
							                      DateEnd = DateConvertor.DateTimeInUtcMilliseconds(dateTo),
							                      DepartmentIds = SelectedDepartments?.Select(x => x.Id).ToList(),
							                      FileType = PdfSelected ? FileTypeEnum.Pdf : FileTypeEnum.Xls,
							                      Emails = checkEmails.Result,
						                      };

						await GetReportToMail(servicesReportData);
					});
				}));
			}
		}

		/// <summary>
		/// Full uses the detail endpoint and any other report type the simple one. A failure shows
		/// the no-data alert; success only saves the state, and nothing is returned to the command.
		/// </summary>
		private async Task GetReportToMail(GetServicesReportToMailData servicesReportData)
		{
			var mailResult = SelectedReportType.Type == ReportTypeEnum.Full
				? await _reportsApiService.GetServicesDetailReportToMail(servicesReportData)
				: await _reportsApiService.GetServicesReportToMail(servicesReportData);

			if (!mailResult.OperationSucceeded)
				await AsyncAlertFromResources("NoDataForCurrentPeriodString");
			else
				SaveReportState();
		}

		#endregion

		#endregion
	}
}
