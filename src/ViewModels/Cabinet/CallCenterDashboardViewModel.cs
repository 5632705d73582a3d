/*
 * Runs a call-centre dashboard. It keeps a selected department, city and date, and from them it
 * loads three things: a per-user grid of schedule cells, the callouts laid into that grid, and a
 * list of order callouts, along with a map position. The selection setters cascade into one
 * another. A department change clears the cities and reloads them. Selecting a city rebuilds the
 * scheduler and moves the map. A date change also rebuilds the scheduler, and InitScheduler in
 * turn reloads the order list and places callouts into cells. Notification-hub,
 * department-observer and SIP events subscribed in the constructor trigger these same reloads or
 * update incoming-call state, and OnDestroy detaches them all. Two one-slot semaphores keep
 * order-list writes and scheduler rebuilds from running at the same time.
 */
using System.Threading.Tasks;
using MvvmCross.Core.Navigation;
using welbeTra.Core.Common.Abstractions;
using welbeTra.Core.Common.Models;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using welbeTra.Core.Common.Collections;
using welbeTra.Core.Common.Enums;
using welbeTra.Core.Common.Models.POCO;
using welbeTra.Core.Helpers;
using welbeTra.Core.PlatformAbstractions;
using welbeTra.Core.Units.Orders.Enums;
using welbeTra.Core.Resources;
using welbeTra.Core.Units.Callouts.Enums;
using welbeTra.Core.Units.Callouts.Models;
using welbeTra.Core.Units.Callouts.Services.Abstractions;
using welbeTra.Core.Units.Cities.Collections;
using welbeTra.Core.Units.Cities.Comparers;
using welbeTra.Core.Units.Cities.Models;
using welbeTra.Core.Units.Companies.Services.Abstractions;
using welbeTra.Core.Units.Departments.Collections;
using welbeTra.Core.Units.Departments.Comparers;
using welbeTra.Core.Units.Departments.Enums;
using welbeTra.Core.Units.Departments.Models;
using welbeTra.Core.Units.Departments.Services.Abstractions;
using welbeTra.Core.Units.GoogleServices.Abstractions;
using welbeTra.Core.Units.GoogleServices.Models;
using welbeTra.Core.Units.Orders.Collections;
using welbeTra.Core.Units.Orders.DbViews;
using welbeTra.Core.Units.Orders.Models;
using welbeTra.Core.Units.Orders.Services.Abstractions;
using welbeTra.Core.Units.Patients.Entities;
using welbeTra.Core.Units.Profile.Abstractions;
using welbeTra.Core.Units.Sip.Services.Abstractions;
using welbeTra.Core.Units.Users.DbViews;
using welbeTra.Core.Units.WorkSchedules.Enums;
using welbeTra.Core.Units.WorkSchedules.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using welbeTra.Core.Common.Extensions;
using welbeTra.Core.Common.Models.ViewModelParameters;
using welbeTra.Core.Units.Callouts.Comparers;
using welbeTra.Core.Units.Callouts.DbViews;
using welbeTra.Core.Units.Orders.Comparers;
using welbeTra.Core.Units.Patients.Services.Abstractions;
using welbeTra.Core.Units.Users.Services.Abstractions;
using welbeTra.Core.Units.WorkSchedules.Services.Abstractions;
using welbeTra.Core.ViewModels.Abstract;
using welbeTra.Core.ViewModels.Financial;
using welbeTra.Core.ViewModels.General;
using welbeTra.Core.ViewModels.Orders;
using welbeTra.Core.ViewModels.Orders.ViewModelUnits;
using System.Threading;

namespace welbeTra.Core.ViewModels.Cabinet
{
	public class CallCenterDashboardViewModel : BaseCabinetViewModel
	{
		private readonly ISynchronizeService _synchronizeService;
		private readonly IDepartmentCacheService _departmentCacheService;
		private readonly ICompanyCacheService _companyCacheService;
		private readonly IProfileService _profileService;
		private readonly IUserCacheService _userCacheService;
		private readonly INotificationHubService _notificationHubService;
		private readonly IDepartmentObserverService _departmentObserverService;
		private readonly IPatientFetchService _patientFetchService;
		private readonly IGoogleAddressAutoCompleteService _addressAutoCompleteService;
		private readonly IGoogleGeocodeService _googleGeocodeService;
		private readonly IWorkScheduleOperationService _workScheduleOperationService;
		private readonly ICalloutCacheService _calloutCacheService;
		private readonly IOrderCacheService _orderCacheService;
		private readonly ICalloutOperationService _calloutOperationService;
		/// <summary>
		/// Paging offset for the non-history search. Each search resets it to 0, fetches one page
		/// of _currentLimit rows and then advances it by that limit, so after the first page it is
		/// 60.
		/// </summary>
		private int _currentOffset;
		private readonly int _currentLimit = 60;
		/// <summary>
		/// Set by Search to show whether another page may exist. It becomes true only when the page
		/// came back full, for example 60 of 60 rows; 45 rows sets it to false.
		/// </summary>
		private bool _canLoadMore;
		/// <summary>
		/// While true, InitCalloutOrders throws away what it fetched, so a date, city or schedule
		/// reload cannot overwrite search results in OrdersItemsSource. Search sets it for queries
		/// of three or more characters; clearing the search text or ClearSearchCommand resets it.
		/// </summary>
		private bool _isSearch;
		/// <summary>
		/// One-slot lock shared by InitCalloutOrders and Search, both of which replace
		/// OrdersItemsSource. Holding it means a date-based load and a search result are written
		/// one after the other rather than interleaved.
		/// </summary>
		private readonly SemaphoreSlim _blocker = new SemaphoreSlim(1);
		/// <summary>
		/// One-slot lock held for a whole InitScheduler run. Quick selection changes therefore
		/// queue their grid rebuilds instead of building ItemsSource and Users concurrently.
		/// </summary>
		private readonly SemaphoreSlim _scheduleBloker = new SemaphoreSlim(1);
		private string _searchText;
		private bool _isLoading;
		/// <summary>
		/// Backing value for SearchInHistory; when true, Search uses the history service instead of
		/// the paged order search.
		/// </summary>
		private bool _searchInHistory;
		private readonly IOrdersSearchService _ordersSearchService;
		private readonly ISipClientService _sipClientService;

		/// <summary>
		/// Stores the services and attaches handlers for hub events (work schedule, callout changed
		/// or deleted, orders changed or deleted), department updates and SIP call events, then
		/// subscribes the SIP client. Every handler attached here is removed again in OnDestroy, so
		/// a new subscription needs a matching removal there. platformService and
		/// networkAccessibilityService are only handed to the base class.
		/// </summary>
		public CallCenterDashboardViewModel(ISynchronizeService synchronizeService, IUserCacheService userCacheService,
			IDepartmentCacheService departmentCacheService, ICompanyCacheService companyCacheService,
			IProfileService profileService, INotificationHubService notificationHubService,
			IDepartmentObserverService departmentObserverService, IPatientFetchService patientFetchService,
			IPlatformService platformService, INetworkAccessibilityService networkAccessibilityService,
			IGoogleAddressAutoCompleteService addressAutoCompleteService, IGoogleGeocodeService googleGeocodeService,
			IWorkScheduleOperationService workScheduleOperationService, ICalloutCacheService calloutCacheService,
			IOrderCacheService orderCacheService, ICalloutOperationService calloutOperationService,
			IOrdersSearchService ordersSearchService, ISipClientService sipClientService)
			: base(notificationHubService, platformService, networkAccessibilityService)
		{
			_synchronizeService = synchronizeService;
			_departmentCacheService = departmentCacheService;
			_companyCacheService = companyCacheService;
			_profileService = profileService;
			_notificationHubService = notificationHubService;
			_userCacheService = userCacheService;
			_departmentObserverService = departmentObserverService;
			_patientFetchService = patientFetchService;
			_workScheduleOperationService = workScheduleOperationService;
			_calloutCacheService = calloutCacheService;
			_orderCacheService = orderCacheService;
			_calloutOperationService = calloutOperationService;
			_ordersSearchService = ordersSearchService;
			_notificationHubService.OnWorkScheduleChanged += ScheduleChanged;
			_addressAutoCompleteService = addressAutoCompleteService;
			_googleGeocodeService = googleGeocodeService;
			_departmentObserverService.DepartmentUpdated += OnDepartmentUpdated;
			_notificationHubService.OnCalloutChanged += CalloutChanged;
			_notificationHubService.OnOrdersChanged += OrdersChanged;
			_notificationHubService.OnOrdersDeleted += OrderDeleted;
			_notificationHubService.OnCalloutDeleted += CalloutDeleted;
			_sipClientService = sipClientService;
			_sipClientService.IncomingCall += SipIncomingCall;
			_sipClientService.CallAnswer += SipCallAnswered;
			_sipClientService.CallEnded += SipCallEnded;
			_sipClientService.Subscribe();
		}

		/// <summary>
		/// Any deleted callout, whatever its id, triggers a full scheduler rebuild; that rebuild
		/// also reloads the order list.
		/// </summary>
		private void CalloutDeleted(object sender, string e)
		{
			InitScheduler();
		}

		/// <summary>
		/// A changed callout is ignored while no schedule users are loaded, because there are no
		/// grid rows to place it in. Otherwise the whole grid is rebuilt rather than updating the
		/// one callout.
		/// </summary>
		private void CalloutChanged(object sender, CalloutView calloutView)
		{
			if (Users == null || Users.Count == 0)
				return;

			InitScheduler();
		}

		/// <summary>
		/// Reloads the department list, then the city list for the current department. Both loaders
		/// keep their existing collection when the set of ids is unchanged, so selections survive
		/// an update that changes nothing.
		/// </summary>
		private async void OnDepartmentUpdated(object sender, EventArgs e)
		{
			await InitializeDepartments();
			await InitializeCities();
		}

		/// <summary>
		/// Removes the deleted ids from the current list in place. A null or empty id set is
		/// ignored, and nothing happens if no list has been loaded yet.
		/// </summary>
		private void OrderDeleted(object sender, IEnumerable<string> orderIds)
		{
			if (orderIds == null || !orderIds.Any())
				return;

			OrdersItemsSource?.Remove(orderIds);
		}

		private void OrdersChanged(object sender, IEnumerable<OrderView> orders)
		{
			if (orders == null || !orders.Any())
				return;

			// Keeps orders whose ExecutionDateTime, in UTC milliseconds, lies between SelectedDate
			// and SelectedDate plus one day, with both bounds inclusive. With SelectedDate at day
			// D 00:00, an order at D+1 00:00 still counts. Any match reloads the full list rather
			// than merging the changed orders.
			var changedOrders = orders.Where(o =>
				o.ExecutionDateTime >= DateConvertor.DateTimeInUtcMilliseconds(SelectedDate) &&
				o.ExecutionDateTime <= DateConvertor.DateTimeInUtcMilliseconds(SelectedDate.AddDays(1)));

			if (!changedOrders.Any())
				return;

			InitCalloutOrders();
		}

		/// <summary>
		/// Assigns the date's backing field directly, so the SelectedDate setter does not run and
		/// no scheduler load starts before departments exist. The title and the login/sync step are
		/// started without waiting. Departments and then cities are awaited in that order, and
		/// base.Initialize runs last.
		/// </summary>
		public override async Task Initialize()
		{
			_selectedDate = DateTime.Today;
			InitTitle();

			_departmentObserverService.Subscribe();

			InitData();

			await InitializeDepartments();

			await InitializeCities();

			await base.Initialize();
		}

		/// <summary>
		/// Builds Title from the first cached company's name and the profile's last, first and
		/// paternal names, as "Company - Last First Paternal", or without the company part when the
		/// name is empty. With no profile the title is left unchanged. It runs on the thread pool
		/// and Initialize does not wait for it.
		/// </summary>
		private async void InitTitle()
		{
			await Task.Run(() =>
			{
				ServerCommandWrapperService.ServerCommandWrapperParallel(async () =>
				{
					var companies = await _companyCacheService.GetCompanies();
					var name = companies.FirstOrDefault()?.Name;
					var profile = _profileService.Profile;

					if (profile == null)
						return;

					if (string.IsNullOrEmpty(name))
						Title = $"{profile.LastName} {profile.Name} {profile.PaternalName}";
					else
						Title = $"{name} - {profile.LastName} {profile.Name} {profile.PaternalName}";
				});
			});
		}

		/// <summary>
		/// Logs in through the token service resolved from the container, and synchronizes the
		/// device only when the login returns true. Initialize does not wait for this.
		/// </summary>
		private async void InitData()
		{
			await Task.Run(() =>
			{
				ServerCommandWrapperService.ServerCommandWrapperParallel(async () =>
				{
					var loggedIn = await Mvx.Resolve<IApplicationTokenCoreService>().Login().ConfigureAwait(false);

					if (loggedIn)
						await _synchronizeService.SynchronizeDevice();
				});
			});
		}

		/// <summary>
		/// Fetches order callouts for the selected date, department and city while holding
		/// _blocker, so it cannot overlap a search. If a search became active meanwhile, the
		/// fetched list is discarded. Callers start it without awaiting, so it can finish after
		/// they return.
		/// </summary>
		private async void InitCalloutOrders()
		{
			await Task.Run(async () =>
			{
				await _blocker.WaitAsync().ConfigureAwait(false);

				await ServerCommandWrapperService.ServerCommandWrapperParallel(async () =>
				{
					var result = await _orderCacheService.GetOrderCallouts(SelectedDate, SelectedDepartment?.Id,
						SelectedCity?.Id);

					if (!_isSearch)
						OrdersItemsSource = new RangedCollection<OrderCalloutPOCO, OrderCalloutView>(result, OrderCalloutComparer.Instance);
				});

				_blocker.Release();
			});
		}

		/// <summary>
		/// Loads the day's callouts, groups them by the given user ids, marks each into that user's
		/// grid row, and finally publishes the grouping as Callouts. Rows in ItemsSource are
		/// matched to groups by the user's Id.
		/// </summary>
		private async void InitCallouts(List<string> userIds)
		{
			var result = new Dictionary<string, List<CalloutPOCO>>();

			var calloutInformation = await _calloutCacheService.GetCallouts(SelectedDate, SelectedDepartment?.Id,
				SelectedCity?.Id);

			// Sorting by ScheduleDate gives each user's list in time order. The query is deferred,
			// so the sort runs again for every user in the loop.
			var query = calloutInformation.OrderBy(x => x.ScheduleDate);

			foreach (var userId in userIds)
			{
				var calloutsForUser = query.Where(x => x.ResponsibleUserId == userId).ToList();

				// Only users with at least one callout get an entry, so a missing key in Callouts
				// means that user has no callouts that day.
				if (calloutsForUser.Count == 0)
					continue;

				result.Add(userId, calloutsForUser.Select(x => new CalloutPOCO(x)).ToList());
			}

			// Without a grid there is nothing to mark, and Callouts keeps its previous value.
			if (ItemsSource == null)
				return;

			foreach (var item in ItemsSource)
			{
				if (!result.ContainsKey(item.Key.Id))
					continue;

				var calloutsFromResult = result[item.Key.Id];

				foreach (var calloutFromResult in calloutsFromResult)
				{
					SetCalloutInScheduler(calloutFromResult, item.Value);
				}
			}

			Callouts = result;
		}

		/// <summary>
		/// Once synchronization reports Synced, the scheduler is rebuilt before the base class
		/// handles the status.
		/// </summary>
		protected override void SyncChanged(object sender, SyncStatus syncStatus)
		{
			if (syncStatus == SyncStatus.Synced)
			{
				InitScheduler();
			}

			base.SyncChanged(sender, syncStatus);
		}

		/// <summary>
		/// Marks the cells of one user's row that a callout covers: each cell whose ShceduleTime
		/// lies in [ScheduleDate, ScheduleDate + CalloutExecutionTime minutes). For example, a
		/// 10:00 callout lasting 90 minutes on 30-minute cells covers 10:00, 10:30 and 11:00, but
		/// not 11:30. A callout that matches no cell, such as one with zero duration or outside the
		/// row's times, is not shown.
		/// </summary>
		private void SetCalloutInScheduler(CalloutPOCO callout, List<UserMainShedulerPOCO> schedules)
		{
			var objectsForCallout = schedules.Where(x =>
					x.ShceduleTime >= callout.ScheduleDate &&
					x.ShceduleTime < callout.ScheduleDate.AddMinutes(callout.CalloutExecutionTime))
				.ToList();

			if (!objectsForCallout.Any())
				return;

			if (objectsForCallout.Count == 1)
			{
				var item = objectsForCallout.FirstOrDefault();

				// A cell that already holds a callout id gets the Error variant of its state,
				// which marks two callouts overlapping. The same check is repeated for start, end
				// and middle cells.
				if (string.IsNullOrEmpty(item.CalloutId))
				{
					item.WorkSceduleCellState = WorkSceduleCellState.Full;
				}
				else
				{
					item.WorkSceduleCellState = WorkSceduleCellState.FullError;
				}

				// A single-cell callout carries all the display data itself.
				item.Date = callout.ScheduleDate;
				item.Address = callout.Address;
				item.CalloutId = callout.Id;
				item.ClientName = callout.ClientName;
				item.CalloutDuration = callout.CalloutExecutionTime;
				item.ShowData = true;
				item.Status = callout.CalloutStatus;

				return;
			}

			// For multi-cell callouts, first and last follow the order of the row list, so Start
			// and End land correctly only when the row is in time order.
			for (var i = 0; i < objectsForCallout.Count; i++)
			{
				if (i == 0)
				{
					var item = objectsForCallout[i];

					if (string.IsNullOrEmpty(item.CalloutId))
					{
						item.WorkSceduleCellState = WorkSceduleCellState.Start;
					}
					else
					{
						item.WorkSceduleCellState = WorkSceduleCellState.StartError;
					}

					// Only the start cell gets address, client, duration and ShowData, so the
					// callout's text appears once. End and middle cells get just the id, date and
					// status, which ClearCalloutsFromStart later uses to find them.
					item.CalloutId = callout.Id;
					item.Date = callout.ScheduleDate;
					item.Address = callout.Address;
					item.ClientName = callout.ClientName;
					item.CalloutDuration = callout.CalloutExecutionTime;
					item.ShowData = true;
					item.Status = callout.CalloutStatus;

					continue;
				}

				if (i == objectsForCallout.Count - 1)
				{
					var item = objectsForCallout[i];

					if (string.IsNullOrEmpty(item.CalloutId))
					{
						item.WorkSceduleCellState = WorkSceduleCellState.End;
					}
					else
					{
						item.WorkSceduleCellState = WorkSceduleCellState.EndError;
					}

					item.CalloutId = callout.Id;
					item.Date = callout.ScheduleDate;
					item.Status = callout.CalloutStatus;

					continue;
				}

				var element = objectsForCallout[i];

				if (string.IsNullOrEmpty(element.CalloutId))
				{
					element.WorkSceduleCellState = WorkSceduleCellState.Middle;
				}
				else
				{
					element.WorkSceduleCellState = WorkSceduleCellState.MiddleError;
				}

				element.CalloutId = callout.Id;
				element.Date = callout.ScheduleDate;
				element.Status = callout.CalloutStatus;
			}
		}

		/// <summary>
		/// Does nothing without a department. Otherwise it loads that department's cities and keeps
		/// the current collection and selected city when the id set is unchanged. When the set
		/// differs, it replaces the list and selects the first city; that setter rebuilds the
		/// scheduler and moves the map. With no cities, the map goes to the department region, or
		/// to 0,0 at zoom 0 when any region value is missing.
		/// </summary>
		private async Task InitializeCities()
		{
			if (SelectedDepartment == null)
				return;

			var cities =
				await _departmentCacheService.GetDepartmentCities(new List<string> {SelectedDepartment?.Id});

			if (cities.Select(x => x.Id).UnorderedEqual(CitiesItemsSource?.Select(x => x.Id)))
				return;

			CitiesItemsSource = new CityCollection(cities.Select(x => new CityPOCO(x)),
				CityComparer.Instance);

			var first = CitiesItemsSource.FirstOrDefault();

			if (first != null)
				SelectedCity = first;
			else
			{
				if (SelectedDepartment?.RegionLat != null && SelectedDepartment?.RegionLon != null &&
				    SelectedDepartment?.RegionZoom != null)
				{
					ChangeLocation(SelectedDepartment.RegionLat.Value, SelectedDepartment.RegionLon.Value,
						SelectedDepartment.RegionZoom.Value);
				}
				else
				{
					ChangeLocation(0, 0, 0);
				}
			}
		}

		/// <summary>
		/// Search starts before the field is stored and is not awaited. Queries shorter than three
		/// characters do not search, so the current list stays. An empty value ends search mode and
		/// reassigns SelectedDate to itself, which runs the date setter and reloads both schedule
		/// and orders.
		/// </summary>
		public string SearchText
		{
			get => _searchText;
			set
			{
				Search(value);

				if (string.IsNullOrEmpty(value))
				{
					_isSearch = false;
					SelectedDate = SelectedDate;
				}

				SetProperty(ref _searchText, value);
			}
		}

		/// <summary>
		/// Acts only on queries of three or more characters; a null query is skipped. _isSearch is
		/// set before waiting for _blocker, so an InitCalloutOrders already holding or queued for
		/// the lock discards its result. IsLoading is true for the duration of the search.
		/// </summary>
		private async void Search(string query)
		{
			if (query?.Length >= 3)
			{
				_isSearch = true;
				_canLoadMore = true;

				await _blocker.WaitAsync().ConfigureAwait(false);

				IsLoading = true;

				if (SearchInHistory)
				{
					await TrySearchInHistory(query);
				}
				else
				{
					await ServerCommandWrapperService.ServerCommandWrapperParallel(async () =>
					{
						_currentOffset = 0;

						// The non-history search filters by department, the city's region and the
						// city, and fetches the first page of 60 from offset 0.
						var result = await _orderCacheService.SearchOrdersForCallout(query, _currentLimit, _currentOffset,
							SelectedDepartment?.Id, SelectedCity?.RegionId, SelectedCity?.Id);

						_currentOffset += _currentLimit;

						OrdersItemsSource = new RangedCollection<OrderCalloutPOCO, OrderCalloutView>(result,OrderCalloutComparer.Instance);

						_canLoadMore = result.Count >= _currentLimit;
					});
				}

				IsLoading = false;

				_blocker.Release();
			}
		}

		/// <summary>
		/// Runs inside the busy wrapper and queries history only for five or more characters. With
		/// SearchInHistory on, a three- or four-character query leaves the list unchanged. A failed
		/// lookup shows the localized fetch error; a successful one replaces OrdersItemsSource.
		/// </summary>
		private async Task TrySearchInHistory(string query)
		{
			await ServerCommandWrapperService.ServerCommandWrapperWithBusy(async () =>
			{
				if (query.Length >= 5)
				{
					var ordersResult = await _ordersSearchService.TrySearchInHistoryForCallCenter(query);

					if (!ordersResult.OperationSucceeded)
					{
						await AsyncAlertFromResources(LocalizedStrings.FetchOrderError, "");
					}
					else
						OrdersItemsSource =
							new RangedCollection<OrderCalloutPOCO, OrderCalloutView>(ordersResult.Result,
								OrderCalloutComparer.Instance);
				}
			});

		}

		public bool IsLoading
		{
			get => _isLoading;
			set => SetProperty(ref _isLoading, value);
		}

		public bool SearchInHistory
		{
			get => _searchInHistory;
			set => SetProperty(ref _searchInHistory, value);
		}

		/// <summary>
		/// Loads the department views for the profile's department ids, passing null when there is
		/// no profile. The collection is replaced only when the id set differs, and this method
		/// never selects a department itself.
		/// </summary>
		private async Task InitializeDepartments()
		{
			var departmentResult = await _departmentCacheService.GetDepartmentViewsByIds(_profileService.Profile
				?.DepartmentIds);
			var departments = departmentResult.Select(x => x.Id);

			if (departments.UnorderedEqual(DepartmentsItemsSource?.Select(x => x.Id)))
				return;

			DepartmentsItemsSource = new DepartmentCollection(departmentResult.Select(x => new DepartmentPOCO(x)),
				DepartmentComparer.Instance);
		}

		/// <summary>
		/// Wrapper with no result, letting the synchronous SelectedDepartment setter start a city
		/// load that nothing awaits.
		/// </summary>
		private async void InitCities()
		{
			await InitializeCities();
		}

		#region AutoComplete

		private string _autocompleteText;

		/// <summary>
		/// Empty text clears TempLocation and bumps _tempPointVersion. Writing text equal to the
		/// selected prediction's ToString is ignored, so echoing the chosen suggestion back into
		/// the field does not start a new lookup. Any other value is stored and starts an
		/// autocomplete request.
		/// </summary>
		public string AutocompleteText
		{
			get => _autocompleteText;
			set
			{
				if (string.IsNullOrEmpty(value))
				{
					TempLocation = null;
					// A lookup still running for the earlier text may not set it again.
					_tempPointVersion++;
				}

				if (SelectedAutocompletePrediction != null &&
				    value == SelectedAutocompletePrediction.ToString()) return;

				SetProperty(ref _autocompleteText, value);
				InitAutocompleteSource();
			}
		}

		private bool _canChooseCity;

		/// <summary>
		/// Raised for departments that are not stations and lowered otherwise, by the
		/// SelectedDepartment setter.
		/// </summary>
		public bool CanChooseCity
		{
			get => _canChooseCity;
			set => SetProperty(ref _canChooseCity, value);
		}

		private MvxObservableCollection<Predictions> _autocompleteItemsSource;

		public MvxObservableCollection<Predictions> AutocompleteItemsSource
		{
			get => _autocompleteItemsSource;
			set => SetProperty(ref _autocompleteItemsSource, value);
		}

		/// <summary>
		/// Needs at least five characters, and prefixes the text with a fixed place name before
		/// asking the autocomplete service. A reply is dropped when the text changed while it was
		/// pending. On success it replaces the suggestions and geocodes the first one into
		/// TempLocation, so a location exists before the user picks. A failure leaves the previous
		/// suggestions in place.
		/// </summary>
		private async void InitAutocompleteSource()
		{
			if (AutocompleteText?.Length >= 5)
			{
				var query = "Украина";
				var text = AutocompleteText;
				var source = await _addressAutoCompleteService.GetAddresses($"{query} {text}");
				// A reply for text that has since changed is dropped.
				if (text != AutocompleteText) return;

				if (source.OperationSucceeded)
				{
					AutocompleteItemsSource = new MvxObservableCollection<Predictions>(source.Result);
					InitTempPoint(source.Result.FirstOrDefault());
				}
			}
		}

		private Predictions _selectedAutocompletePrediction;

		public Predictions SelectedAutocompletePrediction
		{
			get => _selectedAutocompletePrediction;
			set
			{
				// A change to null is ignored while the text still equals the current prediction,
				// so a view clearing its selection does not drop the chosen place. Any other value
				// is stored and geocoded; a null value causes no lookup.
				if (SelectedAutocompletePrediction != null &&
				    SelectedAutocompletePrediction.ToString() == AutocompleteText && value == null) return;
				SetProperty(ref _selectedAutocompletePrediction, value);

				InitTempPoint(value);
			}
		}

		/// <summary>
		/// Counter compared by InitTempPoint. It is raised by every geocode start and by clearing
		/// the autocomplete text, and a reply whose captured number no longer matches is dropped.
		/// </summary>
		private int _tempPointVersion;

		/// <summary>
		/// Leaves TempLocation unchanged when the place cannot be geocoded or returns no result,
		/// or when a later lookup has started meanwhile.
		/// </summary>
		private async void InitTempPoint(Predictions point)
		{
			if (point != null)
			{
				var version = ++_tempPointVersion;
				var geocode = await _googleGeocodeService.GetGeocodeByPlaceId(point.PlaceId);

				if (version != _tempPointVersion || !geocode.OperationSucceeded)
					return;

				var result = geocode.Result.FirstOrDefault();

				if (result == null)
					return;

				// The address shown is the prediction's description; the coordinates come from the
				// first geocode result.
				TempLocation = new LocationParameter
				{
					Address = point.Description,
					Lat = result.Geometry.Location.Latitude,
					Lon = result.Geometry.Location.Longtitude
				};
			}
		}

		#endregion

		#region MapLocation

		private Location _location;

		/// <summary>
		/// Map position, replaced only through ChangeLocation.
		/// </summary>
		public Location Location
		{
			get => _location;
			set => SetProperty(ref _location, value);
		}

		private LocationParameter _tempLocation;

		/// <summary>
		/// Place chosen through autocomplete; the new-callout commands copy its coordinates into
		/// their navigation parameter.
		/// </summary>
		public LocationParameter TempLocation
		{
			get => _tempLocation;
			set => SetProperty(ref _tempLocation, value);
		}

		private CityPOCO _selectedCity;

		public CityPOCO SelectedCity
		{
			get => _selectedCity;
			// Every assignment rebuilds the scheduler, even one with the same city. The map then
			// moves to the city, or falls back to the department region, or to 0,0 at zoom 0.
			set
			{
				SetProperty(ref _selectedCity, value);

				InitScheduler();

				if (value != null)
				{
					ChangeLocation(value.Lat, value.Lon, value.Zoom);
				}
				else
				{
					if (SelectedDepartment?.RegionLat != null && SelectedDepartment?.RegionLon != null &&
					    SelectedDepartment?.RegionZoom != null)
					{
						ChangeLocation(SelectedDepartment.RegionLat.Value, SelectedDepartment.RegionLon.Value,
							SelectedDepartment.RegionZoom.Value);
					}
					else
					{
						ChangeLocation(0, 0, 0);
					}
				}
			}
		}

		/// <summary>
		/// Waits for _scheduleBloker, then inside the internet wrapper starts an order-list reload
		/// without awaiting it and fetches the user schedules for department, city and date. A
		/// failure clears the grid, the users and the day bounds. On success it sets the interval
		/// and bounds, builds the grid and user list, then starts callout placement for users with
		/// non-empty ids. That placement is not awaited, so Callouts can change after the lock is
		/// released.
		/// </summary>
		private async void InitScheduler()
		{
			await _scheduleBloker.WaitAsync();
			await ServerCommandWrapperService.InternetServerCommandWrapperParallel(async () =>
			{
				await Task.Run(async () =>
				{
					InitCalloutOrders();

					var scheduleResult = await _workScheduleOperationService.GetUserSchedeules(SelectedDepartment?.Id,
						SelectedCity?.Id, SelectedDate);

					if (!scheduleResult.OperationSucceeded)
					{
						ItemsSource = null;
						Users = null;
						StartDayTime = null;
						EndDayTime = null;
					}
					else
					{
						Interval = scheduleResult.Result.Interval;

						StartDayTime = scheduleResult.Result.StartTime;

						EndDayTime = scheduleResult.Result.EndTime;

						// Rows are sorted by last name, name and paternal name before being copied
						// into the dictionary.
						ItemsSource = scheduleResult.Result.WorkSchedules.OrderBy(x => x.Key.LastName).ThenBy(x => x.Key.Name).ThenBy(x => x.Key.PaternalName).ToDictionary(x=>x.Key, x=>x.Value);

						// Users is taken from the unsorted schedule result, so its order can
						// differ from the grid rows.
						Users = scheduleResult.Result.WorkSchedules.Select(x => x.Key).ToList();

						InitCallouts(Users.Select(x => x.Id).Where(x => !string.IsNullOrEmpty(x)).ToList());
					}
				});
			});

			_scheduleBloker.Release();
		}

		/// <summary>
		/// Always assigns a new Location object, so a change notification is raised even when the
		/// coordinates repeat.
		/// </summary>
		private void ChangeLocation(double lat, double lon, int zoom)
		{
			Location = new Location
			{
				Lat = lat,
				Lon = lon,
				Zoom = zoom
			};
		}

		#endregion

		public CityCollection CitiesItemsSource
		{
			get => _citiesItemsSource;
			set => SetProperty(ref _citiesItemsSource, value);
		}

		private CityCollection _citiesItemsSource;

		private DepartmentPOCO _selectedDepartment;

		public DepartmentPOCO SelectedDepartment
		{
			get => _selectedDepartment;
			set
			{
				// Assignments with the same Id are ignored, including null to null, so
				// re-selecting a department keeps the current cities and city.
				if (_selectedDepartment?.Id == value?.Id)
					return;

				SetProperty(ref _selectedDepartment, value);

				// The city is cleared through its field rather than the SelectedCity setter, so
				// clearing it neither rebuilds the scheduler nor moves the map; the property
				// change is raised by hand on the next line.
				CitiesItemsSource = null;
				_selectedCity = null;

				RaisePropertyChanged(() => SelectedCity);

				// A missing or station department has no city or schedule grid. The grid and day
				// bounds are cleared, orders are reloaded with no city filter, city choice is
				// disabled, and the map moves to the department region or to 0,0 at zoom 0.
				if (value == null ||
				    value.Type == DepartmentTypeEnum.Station)
				{
					ItemsSource = null;
					Users = null;
					StartDayTime = null;
					EndDayTime = null;
					InitCalloutOrders();
					CanChooseCity = false;

					if (SelectedDepartment?.RegionLat != null && SelectedDepartment?.RegionLon != null &&
					    SelectedDepartment?.RegionZoom != null)
					{
						ChangeLocation(SelectedDepartment.RegionLat.Value, SelectedDepartment.RegionLon.Value,
							SelectedDepartment.RegionZoom.Value);
					}
					else
					{
						ChangeLocation(0, 0, 0);
					}
				}
				else
				{
					// Other departments enable city choice and load their cities. Selecting the
					// first city then rebuilds the scheduler.
					CanChooseCity = true;
					InitCities();
				}
			}
		}

		private DepartmentCollection _departmentItemsSource;

		public DepartmentCollection DepartmentsItemsSource
		{
			get => _departmentItemsSource;
			set => SetProperty(ref _departmentItemsSource, value);
		}

		private DateTime _selectedDate;

		public DateTime SelectedDate
		{
			get => _selectedDate;
			// Clears the grid right away, then rebuilds it. Because the setter body runs even when
			// the value is unchanged, assigning SelectedDate to itself is used elsewhere to force
			// a refresh.
			set
			{
				SetProperty(ref _selectedDate, value);

				ItemsSource = null;
				InitScheduler();
			}
		}

		private DateTime _pickerSelectedDateTime;

		/// <summary>
		/// Date bound to the picker and passed as InitialDate by NewCallOutCommand; it is separate
		/// from SelectedDate.
		/// </summary>
		public DateTime PickerSelectedDateTime
		{
			get => _pickerSelectedDateTime;
			set => SetProperty(ref _pickerSelectedDateTime, value);
		}

		private DateTime? _startDayTime;

		/// <summary>
		/// Start of the schedule day. It is null when the schedule request failed or the department
		/// is a station; EndDayTime follows the same rule.
		/// </summary>
		public DateTime? StartDayTime
		{
			get => _startDayTime;
			set => SetProperty(ref _startDayTime, value);
		}

		private DateTime? _endDayTime;

		public DateTime? EndDayTime
		{
			get => _endDayTime;
			set => SetProperty(ref _endDayTime, value);
		}

		/// <summary>
		/// A hub notification that work schedules changed rebuilds the whole scheduler.
		/// </summary>
		private void ScheduleChanged(object sender, EventArgs args)
		{
			InitScheduler();
		}

		private int _interval;

		/// <summary>
		/// Cell interval taken from the last successful schedule result.
		/// </summary>
		public int Interval
		{
			get => _interval;
			set => SetProperty(ref _interval, value);
		}

		private MvxAsyncCommand<DragAndDropData> _dragAndDropCommand;

		/// <summary>
		/// Moves a dragged callout to the destination cell's user and time. It does nothing when
		/// either cell is missing. The start cell's data is hidden while the server edits the
		/// callout. If the edit fails, the returned text is shown and the data shown again. If it
		/// succeeds, Callouts is regrouped, the old cells are cleared and the callout is marked at
		/// its new place.
		/// </summary>
		public IMvxAsyncCommand<DragAndDropData> DragAndDropCommand => _dragAndDropCommand ?? (_dragAndDropCommand =
			new MvxAsyncCommand<DragAndDropData>(async item =>
			{
				if (item.StartItem == null || item.DestinationItem == null)
					return;

				await ServerCommandWrapperService.InternetServerCommandWrapperParallel(async () =>
				{
					item.StartItem.ShowData = false;

					// The destination user is found as the owner of the row that contains the
					// destination cell.
					var selectedUserId = ItemsSource
						.FirstOrDefault(x => x.Value.Contains(item.DestinationItem))
						.Key.Id;

					var editCallout = await _calloutOperationService.EditCalloutResponsibleAndDate(
						item.StartItem.CalloutId, selectedUserId, item.DestinationItem.ShceduleTime);

					if (!editCallout.OperationSucceeded)
					{
						await AsyncAlertFromResources(editCallout.Result, "");

						item.StartItem.ShowData = true;
						return;
					}

					// The new dictionary holds the same list instances as Callouts, so the
					// removals and additions below also change the lists inside the old
					// dictionary.
					var allCallouts = Callouts.ToDictionary(x => x.Key, x => x.Value);

					var movedCallout = allCallouts
						.SelectMany(x => x.Value.Where(y => y.Id == item.StartItem.CalloutId))
						.FirstOrDefault();

					movedCallout.ScheduleDate = item.DestinationItem.ShceduleTime;

					var previousOwnerCallouts = allCallouts.FirstOrDefault(x => x.Value.Contains(movedCallout));

					previousOwnerCallouts.Value.Remove(movedCallout);

					var userFromItemsSource = ItemsSource
						.FirstOrDefault(x => x.Value.Contains(item.DestinationItem))
						.Key;

					var existCalloutWithResponsibleUserIdInDictionary =
						allCallouts.FirstOrDefault(x => x.Key == userFromItemsSource.Id);

					// FirstOrDefault on key-value pairs returns the default pair when no entry
					// exists, and comparing against it detects a user with no callouts yet.
					if (existCalloutWithResponsibleUserIdInDictionary.Equals(
						default(KeyValuePair<string, List<CalloutPOCO>>)))
					{
						allCallouts.Add(userFromItemsSource.Id, new List<CalloutPOCO> {movedCallout});
					}
					else
					{
						// The moved callout is appended and the list re-sorted with
						// CalloutComparer to keep the user's callouts ordered.
						existCalloutWithResponsibleUserIdInDictionary.Value.Add(movedCallout);

						existCalloutWithResponsibleUserIdInDictionary.Value.Sort(CalloutComparer.Instance);
					}

					Callouts = allCallouts;

					// Cells are cleared before the callout is placed again. Clearing matches by
					// callout id across the whole grid, so doing it afterwards would also wipe the
					// new placement.
					ClearCalloutsFromStart(item.StartItem);

					AddCalloutToDestination(movedCallout, item.DestinationItem);
				});
			}));

		/// <summary>
		/// Finds the row holding the destination cell and marks the callout there from its
		/// ScheduleDate, which has just been set to the destination time.
		/// </summary>
		private void AddCalloutToDestination(CalloutPOCO callout, UserMainShedulerPOCO destinationItem)
		{
			var findElementsToUpdateSource = ItemsSource
				.FirstOrDefault(x => x.Value.Contains(destinationItem))
				.Value;

			SetCalloutInScheduler(callout, findElementsToUpdateSource);
		}

		/// <summary>
		/// Resets every cell in every row that carries the callout's id, not only the dragged cell,
		/// so all the cells of a multi-cell span are emptied. Status goes back to New.
		/// </summary>
		private void ClearCalloutsFromStart(UserMainShedulerPOCO shedulerPoco)
		{
			if (ItemsSource == null)
				return;

			var allSchedulerElements = ItemsSource.SelectMany(x => x.Value.Where(y => y.CalloutId == shedulerPoco.CalloutId))
				.ToList();

			if (!allSchedulerElements.Any())
				return;

			foreach (var scheduleRow in allSchedulerElements)
			{
				scheduleRow.WorkSceduleCellState = WorkSceduleCellState.Empty;
				scheduleRow.CalloutId = null;
				scheduleRow.Address = null;
				scheduleRow.ClientName = null;
				scheduleRow.CalloutDuration = 0;
				scheduleRow.ShowData = false;
				scheduleRow.Status = CalloutStatusEnum.New;
			}
		}

		private MvxAsyncCommand<OrderCalloutPOCO> _openOrderCalloutCommand;

		/// <summary>
		/// A null item is ignored. An order with no CalloutId opens the order screen for update by
		/// order Id; otherwise the callout screen opens for update by CalloutId.
		/// </summary>
		public IMvxAsyncCommand<OrderCalloutPOCO> OpenOrderCalloutCommand => _openOrderCalloutCommand ??
		                                                                     (_openOrderCalloutCommand =
			                                                                     new MvxAsyncCommand<
				                                                                     OrderCalloutPOCO>(
				                                                                     async item =>
				                                                                     {
					                                                                     if (item != null)
					                                                                     {
						                                                                     if (string.IsNullOrEmpty(
							                                                                     item
								                                                                     .CalloutId))
						                                                                     {
							                                                                     await NavigationService
								                                                                     .Navigate<
									                                                                     OrderViewModel,
									                                                                     ViewModelParameter>(
									                                                                     new ViewModelParameter(
										                                                                     new ViewModelOperationParameter
										                                                                     {
											                                                                     Operation = Operation
												                                                                     .Update,
											                                                                     Id =
												                                                                     item
													                                                                     .Id
										                                                                     }));
						                                                                     }
						                                                                     else
						                                                                     {
							                                                                     await NavigationService
								                                                                     .Navigate<
									                                                                     CallOrderViewModel,
									                                                                     ViewModelParameter>(
									                                                                     new ViewModelParameter(
										                                                                     new CalloutViewModelParameter
										                                                                     {
											                                                                     Id = item
												                                                                     .CalloutId,
											                                                                     Operation
												                                                                     =
												                                                                     Operation
													                                                                     .Update
										                                                                     }));
						                                                                     }
					                                                                     }
				                                                                     }));

		private MvxAsyncCommand<string> _openCalloutFromMapCommand;

		/// <summary>
		/// An empty id shows the not-selected alert; any other id opens that callout for update.
		/// </summary>
		public IMvxAsyncCommand<string> OpenCalloutFromMapCommand => _openCalloutFromMapCommand ??
		                                                             (_openCalloutFromMapCommand =
			                                                             new MvxAsyncCommand<string>(async item =>
			                                                             {
				                                                             if (string.IsNullOrEmpty(item))
				                                                             {
					                                                             await
						                                                             AsyncAlertFromResources(
							                                                             LocalizedStrings
								                                                             .CalloutNotSelectedString,
							                                                             "");
				                                                             }
				                                                             else
				                                                             {
					                                                             await NavigationService
						                                                             .Navigate<CallOrderViewModel,
							                                                             ViewModelParameter>(
							                                                             new ViewModelParameter(
								                                                             new CalloutViewModelParameter
								                                                             {
									                                                             Id = item,
									                                                             Operation =
										                                                             Operation.Update
								                                                             }));
				                                                             }
			                                                             }));

		private MvxAsyncCommand _clearSearchCommand;

		/// <summary>
		/// Setting SearchText to empty already ends search mode and reassigns the date. The date is
		/// then reassigned again, so two scheduler rebuilds queue on _scheduleBloker.
		/// </summary>
		public IMvxAsyncCommand ClearSearchCommand => _clearSearchCommand ?? (_clearSearchCommand =
			                                              new MvxAsyncCommand(async () =>
			                                              {
				                                              SearchText = string.Empty;

				                                              _isSearch = false;
				                                              SelectedDate = SelectedDate;
			                                              }));

		private MvxAsyncCommand<string> _newCallOutCommand;

		/// <summary>
		/// Requires both a selected department id and a selected city id, showing an alert for
		/// whichever is missing first. TempLocation is copied into a new parameter object. The
		/// picker date, the calling patient's id when a call is active and the given responsible
		/// user are passed to the create screen.
		/// </summary>
		public IMvxAsyncCommand<string> NewCallOutCommand => _newCallOutCommand ?? (_newCallOutCommand =
			                                                     new MvxAsyncCommand<string>(async item =>
			                                                     {
				                                                     if (string.IsNullOrEmpty(
					                                                     SelectedDepartment?.Id))
				                                                     {
					                                                     await AsyncAlertFromResources(
						                                                     LocalizedStrings
							                                                     .ChooseDepartmentErrorText,
						                                                     "");
					                                                     return;
				                                                     }

				                                                     if (string.IsNullOrEmpty(SelectedCity?.Id))
				                                                     {
					                                                     await AsyncAlertFromResources(
						                                                     LocalizedStrings.CityNotSelectedText,
						                                                     "");
					                                                     return;
				                                                     }

				                                                     LocationParameter locParameter = null;

				                                                     if (TempLocation != null)
					                                                     locParameter = new LocationParameter
					                                                     {
						                                                     Address = TempLocation.Address,
						                                                     Lat = TempLocation.Lat,
						                                                     Lon = TempLocation.Lon
					                                                     };

				                                                     await NavigationService
					                                                     .Navigate<CallOrderViewModel,
						                                                     ViewModelParameter>(
						                                                     new ViewModelParameter(
							                                                     new CalloutViewModelParameter
							                                                     {
								                                                     Id = null,
								                                                     InitialDate =
									                                                     PickerSelectedDateTime,
								                                                     DepartmentId = SelectedDepartment
									                                                     ?.Id,
								                                                     CityId = SelectedCity?.Id,
								                                                     LocationParameter =
									                                                     locParameter,
								                                                     InitialPatientId = CallingPatient
									                                                     ?.Id,
								                                                     Operation = Operation.Create,
								                                                     ResponsibleUserId = item
							                                                     }));
			                                                     }));

		private MvxAsyncCommand<KeyValuePair<UserScheduleViewWithAddress, UserMainShedulerPOCO>>
			_callOutFromScheduleCommand;

		/// <summary>
		/// A Busy cell shows a fixed alert. A cell holding a callout opens it for update. An empty
		/// cell starts a new callout for that row's user, using the user's first department and
		/// responsible city rather than the dashboard selection, and the cell time as the initial
		/// date. The location address here comes from AutocompleteText, not TempLocation.Address.
		/// </summary>
		public IMvxAsyncCommand<KeyValuePair<UserScheduleViewWithAddress, UserMainShedulerPOCO>>
			CallOutFromScheduleCommand => _callOutFromScheduleCommand ?? (
				_callOutFromScheduleCommand =
					new MvxAsyncCommand<KeyValuePair<UserScheduleViewWithAddress, UserMainShedulerPOCO>>(async item =>
					{
						if (item.Value.WorkSceduleCellState == WorkSceduleCellState.Busy)
						{
							await AsyncAlertFromResources("Medsestra otdyhaet", "");
						}
						else if (!string.IsNullOrEmpty(item.Value?.CalloutId))
						{
							await NavigationService
								.Navigate<CallOrderViewModel, ViewModelParameter>(
									new ViewModelParameter(
										new CalloutViewModelParameter
										{
											Id = item.Value?.CalloutId,
											Operation = Operation.Update
										}));
						}
						else
						{
							var userResult = await _userCacheService.GetUserDepartments(item.Key.Id);

							var departmentId = userResult.FirstOrDefault()?.Id;

							var user = await _userCacheService.GetUser(item.Key.Id);

							var cityId = user?.ResponsibleCityId;

							// Creation stops with an alert when the user has no department or no
							// responsible city.
							if (string.IsNullOrEmpty(departmentId))
							{
								await AsyncAlertFromResources(LocalizedStrings.ChooseDepartmentErrorText, "");
								return;
							}

							if (string.IsNullOrEmpty(cityId))
							{
								await AsyncAlertFromResources(LocalizedStrings.CityNotSelectedText, "");
								return;
							}

							LocationParameter locParameter = null;

							if (TempLocation != null)
								locParameter = new LocationParameter
								{
									Lat = TempLocation.Lat,
									Lon = TempLocation.Lon,
									Address = AutocompleteText
								};

							await NavigationService
								.Navigate<CallOrderViewModel, ViewModelParameter>(
									new ViewModelParameter(
										new CalloutViewModelParameter
										{
											Id = null,
											CityId = cityId,
											LocationParameter = locParameter,
											DepartmentId = departmentId,
											InitialDate = item.Value.ShceduleTime,
											InitialPatientId = CallingPatient
												?.Id,
											Operation = Operation.Create,
											ResponsibleUserId = item.Key.Id
										}));
						}
					}));

		private List<UserScheduleViewWithAddress> _users;

		/// <summary>
		/// Users from the last successful schedule load; it is null after a failure or for station
		/// departments. CalloutChanged ignores events while it is empty.
		/// </summary>
		public List<UserScheduleViewWithAddress> Users
		{
			get { return _users; }
			set { SetProperty(ref _users, value); }
		}

		private MvxAsyncCommand _newCallCommand;

		/// <summary>
		/// Opens the phone screen with no parameter.
		/// </summary>
		public IMvxAsyncCommand NewCallCommand => _newCallCommand ?? (_newCallCommand =
			                                          new MvxAsyncCommand(async () =>
			                                          {
				                                          await NavigationService
					                                          .Navigate<PhoneViewModel>();
			                                          }));

		private MvxAsyncCommand _newFinListCommand;

		/// <summary>
		/// Opens the transactions list with no parameter.
		/// </summary>
		public IMvxAsyncCommand NewFinListCommand => _newFinListCommand ?? (_newFinListCommand =
			                                             new MvxAsyncCommand(async () =>
			                                             {
				                                             await NavigationService
					                                             .Navigate<TransactionsListViewModel>();
			                                             }));

		private Dictionary<string, List<CalloutPOCO>> _callouts;

		/// <summary>
		/// Maps user id to that user's callouts for the day in time order. Only users with at least
		/// one callout have a key. DragAndDropCommand reads it to find and regroup the moved
		/// callout.
		/// </summary>
		public Dictionary<string, List<CalloutPOCO>> Callouts
		{
			get => _callouts;
			set => SetProperty(ref _callouts, value);
		}

		private Dictionary<UserScheduleViewWithAddress, List<UserMainShedulerPOCO>> _itemsSource;

		/// <summary>
		/// Maps each schedule user to their row of time cells; the cell objects are mutated in
		/// place by SetCalloutInScheduler and ClearCalloutsFromStart.
		/// </summary>
		public Dictionary<UserScheduleViewWithAddress, List<UserMainShedulerPOCO>> ItemsSource
		{
			get => _itemsSource;
			set
			{
				SetProperty(ref _itemsSource, value);
			}
		}

		private RangedCollection<OrderCalloutPOCO, OrderCalloutView> _ordersItemsSource;

		/// <summary>
		/// Replaced as a whole by loads and searches; only hub deletions remove items from it in
		/// place.
		/// </summary>
		public RangedCollection<OrderCalloutPOCO, OrderCalloutView> OrdersItemsSource
		{
			get => _ordersItemsSource;
			set => SetProperty(ref _ordersItemsSource, value);
		}

		/// <summary>
		/// Looks up the patient by the caller's number and raises the incoming-call flag. When the
		/// lookup yields no patient, the name shown falls back to the unknown-patient text.
		/// </summary>
		private async void SipIncomingCall(object sender, string number)
		{
			var patientResult = await _patientFetchService.FetchPatientByNumber(number);

			CallingPatient = patientResult.Result;
			IsIncomingCall = true;
		}

		private PatientEntity _callingPatient;

		public PatientEntity CallingPatient
		{
			get => _callingPatient;
			// Every assignment recomputes CallingPatientName. The patient's Id is preset into
			// callouts created while the call is active.
			set
			{
				SetProperty(ref _callingPatient, value);
				SetPatientName();
			}
		}

		/// <summary>
		/// Joins the non-empty name parts with single spaces, falling back to a localized
		/// unknown-patient text when there is no patient. For example, last name "A", empty name
		/// and paternal "C" give "A C"; with an empty last name and name "B", the result starts
		/// with a space: " B".
		/// </summary>
		private void SetPatientName()
		{
			if (_callingPatient == null)
			{
				CallingPatientName = GetText("Unknown patient");
			}
			else
			{
				var lastName = string.IsNullOrEmpty(_callingPatient.LastName)
					? string.Empty
					: $"{_callingPatient.LastName}";

				var name = string.IsNullOrEmpty(_callingPatient.Name) ? string.Empty : $" {_callingPatient.Name}";

				var paternalName = string.IsNullOrEmpty(_callingPatient?.PaternalName)
					? string.Empty
					: $" {_callingPatient.PaternalName}";

				CallingPatientName = $"{lastName}{name}{paternalName}";
			}
		}

		private string _callingPatientName;

		public string CallingPatientName
		{
			get { return _callingPatientName; }
			set { SetProperty(ref _callingPatientName, value); }
		}

		/// <summary>
		/// Clears the patient and both call flags, which also resets the shown name to the
		/// unknown-patient text.
		/// </summary>
		private void SipCallEnded(object sender, EventArgs args)
		{
			CallingPatient = null;
			IsInCall = false;
			IsIncomingCall = false;
		}

		/// <summary>
		/// Only IsInCall is set here; IsIncomingCall stays true until the call ends.
		/// </summary>
		private void SipCallAnswered(object sender, EventArgs args)
		{
			IsInCall = true;
		}

		private MvxAsyncCommand _rejectCallCommand;

		/// <summary>
		/// Forwards to the SIP client; the flags change only when the client raises CallEnded.
		/// </summary>
		public IMvxAsyncCommand RejectCallCommand => _rejectCallCommand ?? (_rejectCallCommand =
			                                             new MvxAsyncCommand(async () =>
			                                             {
				                                             _sipClientService.RejectCall();
			                                             }));

		private MvxAsyncCommand _answerCallCommand;

		/// <summary>
		/// Forwards to the SIP client; IsInCall changes only when the client raises CallAnswer.
		/// </summary>
		public IMvxAsyncCommand AnswerCallCommand => _answerCallCommand ?? (_answerCallCommand =
			                                             new MvxAsyncCommand(async () =>
			                                             {
				                                             _sipClientService.AnswerCall();
			                                             }));

		private bool _isIncomingCall;

		public bool IsIncomingCall
		{
			get => _isIncomingCall;
			set => SetProperty(ref _isIncomingCall, value);
		}

		private bool _isInCall;

		public bool IsInCall
		{
			get => _isInCall;
			set => SetProperty(ref _isInCall, value);
		}

		private bool _isShedulerVisible = true;

		/// <summary>
		/// Chooses between the schedule grid and the order list; the grid is shown by default, and
		/// the two commands below switch between them.
		/// </summary>
		public bool IsShedulerVisible
		{
			get => _isShedulerVisible;
			set => SetProperty(ref _isShedulerVisible, value);
		}

		private MvxAsyncCommand _isShedulerVisibleCommand;

		public IMvxAsyncCommand IsShedulerVisibleCommand => _isShedulerVisibleCommand ?? (_isShedulerVisibleCommand =
			                                                    new MvxAsyncCommand(async () =>
			                                                    {
				                                                    IsShedulerVisible = true;
			                                                    }));

		private MvxAsyncCommand _isListVisibleCommand;

		public IMvxAsyncCommand IsListVisibleCommand => _isListVisibleCommand ?? (_isListVisibleCommand =
			                                                new MvxAsyncCommand(async () =>
			                                                {
				                                                IsShedulerVisible = false;
			                                                }));

		/// <summary>
		/// Removes every handler attached in the constructor, unsubscribes the department observer
		/// subscribed in Initialize and unsubscribes the SIP client, so no events reach this view
		/// model after destruction.
		/// </summary>
		public override void OnDestroy()
		{
			base.OnDestroy();
			_notificationHubService.OnOrdersChanged -= OrdersChanged;
			_notificationHubService.OnOrdersDeleted -= OrderDeleted;
			_notificationHubService.OnWorkScheduleChanged -= ScheduleChanged;
			_notificationHubService.OnCalloutChanged -= CalloutChanged;
			_notificationHubService.OnCalloutDeleted -= CalloutDeleted;
			_departmentObserverService.DepartmentUpdated -= OnDepartmentUpdated;
			_departmentObserverService.Unsubscribe();
			_sipClientService.IncomingCall -= SipIncomingCall;
			_sipClientService.CallAnswer -= SipCallAnswered;
			_sipClientService.CallEnded -= SipCallEnded;
			_sipClientService.Unsubscribe();
		}
	}
}
