/*
 * Drives a paged, filterable list of departments. It loads pages of 60 from a department cache
 * service, replaces the list on each new search, appends to it on load-more, and merges live
 * department changes pushed by a notification hub. GetItems, Search and ExecuteLoadMoreAsync share
 * the offset, the can-load-more flag and ItemsSource, and each takes a one-slot semaphore first so
 * only one of them changes that state at a time. Changing the selected type or active state reruns
 * the search at once, while text search runs only through the search commands. Other commands open
 * DepartmentViewModel to create or edit a department.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MvvmCross.Core.ViewModels;
using welbeTra.Core.Common.Abstractions;
using welbeTra.Core.Common.Collections;
using welbeTra.Core.Common.Models;
using welbeTra.Core.Resources;
using welbeTra.Core.Units.Departments.Collections;
using welbeTra.Core.Units.Departments.Comparers;
using welbeTra.Core.Units.Departments.DbViews;
using welbeTra.Core.Units.Departments.Enums;
using welbeTra.Core.Units.Departments.Helpers;
using welbeTra.Core.Units.Departments.Models;
using welbeTra.Core.Units.Departments.Services.Abstractions;
using welbeTra.Core.Units.Permissions.Abstractions;
using welbeTra.Core.Units.Permissions.Enums;
using welbeTra.Core.ViewModels.Abstract;
using welbeTra.Core.ViewModels.Units;
using welbeTra.Core.Common.Extensions;

namespace welbeTra.Core.ViewModels.Lists
{
	public class DepartmentsListViewModel : BaseViewModel
	{
		private readonly INotificationHubService _notificationHubService;
		private readonly IDepartmentCacheService _departmentCacheService;
		private readonly IPermissionService _permissionService;

		/// <summary>
		/// Page size. Each fetch asks for this many rows starting at _currentOffset, which then
		/// moves forward by the same amount, so pages cover 0-59, then 60-119, and so on.
		/// </summary>
		private int _currentLimit = 60;
		private int _currentOffset;

		/// <summary>
		/// True while the last fetch filled a whole page. A page of 60 keeps it true, while a page
		/// of 25 makes it false and stops LoadMore.
		/// </summary>
		bool _canLoadMore;
		/// <summary>
		/// Set by the first Search and never cleared. From then on, LoadMore pages through search
		/// results with the current filters rather than the plain department list.
		/// </summary>
		bool _isSearch;

		/// <summary>
		/// Single-slot lock taken by every loader, so offset, flag and ItemsSource updates from
		/// overlapping calls do not interleave.
		/// </summary>
		private readonly SemaphoreSlim _blocker = new SemaphoreSlim(1);

		private bool _canAddItem;
		private DepartmentCollection _itemsSource;
		private bool _isLoading;
		private bool _isMoreLoading;
		private List<DepartmentType> _departmentTypes;
		private DepartmentType _selectedDepartmentType;
		/// <summary>
		/// Starts at true, so the live-update filter and later searches target active departments
		/// until the user picks otherwise.
		/// </summary>
		private bool? _selectedIsActive = true;
		private string _searchText;
		private YesNoCollection _isActiveStates = new YesNoCollection();

		public DepartmentsListViewModel( INotificationHubService notificationHubService, 
										IDepartmentCacheService departmentCacheService,
										IPermissionService permissionService)
		{
			_notificationHubService = notificationHubService;
			_departmentCacheService = departmentCacheService;
			_permissionService = permissionService;

			// Paired with the unsubscribe in OnDestroy, so the hub stops calling this view model
			// once it is destroyed.
			_notificationHubService.OnDepartmentsChanged += DepartmentsChanged;
		}

		protected override void RefreshLocale()
		{
			Title = Translator.GetText("DepartmentsTitle");
			base.RefreshLocale();
		}

		#region Events

		private void DepartmentsChanged(object sender, IEnumerable<DepartmentView> departments)
		{
			// Materialised once because the sequence is enumerated twice below.
			var departmentViews = departments?.ToList();
			if (departmentViews == null || !departmentViews.Any())
				return;

			// Any one space-separated word in the name counts as a match, so "North Sales" keeps
			// departments containing either word. A doubled space yields no empty word.
			var searchParts = SearchText?.SearchWords();
			// Departments that match all three current filters are merged into the list.
			var updatedList = departmentViews.Where(x => x.IsActive == SelectedIsActive &&
				(searchParts == null || searchParts.Any(s => x.Name.Contains(s))) &&
				(SelectedDepartmentType == null || SelectedDepartmentType.Type == x.Type)).ToList();

			// Written as the exact negation of the filter above, so each incoming department is
			// either merged or removed by id, never both; one edited out of the current filter is
			// dropped from the list.
			var removeIds = departmentViews.Where(x => x.IsActive != SelectedIsActive ||
				(searchParts != null && !searchParts.Any(s => x.Name.Contains(s))) ||
                (SelectedDepartmentType != null && !SelectedDepartmentType.Type.Equals(x.Type))).Select(x => x.Id).ToList();

			// Null-conditional because a change can arrive before the first page has built
			// ItemsSource.
			ItemsSource?.Remove(removeIds);
			ItemsSource?.HandleRange(updatedList);
		}

		#endregion

		#region Overrides

		public async override Task Initialize()
		{
			// Runs the first load on the thread pool so Initialize does not do that work on the
			// caller's thread.
			await Task.Run(async () => await GetItems());
		}

		#endregion

		#region Properties

		public bool CanAddItem
		{
			get => _canAddItem;
			set => SetProperty(ref _canAddItem, value);
		}

		public DepartmentCollection ItemsSource
		{
			get => _itemsSource;
			set => SetProperty(ref _itemsSource, value);
		}

		public bool IsLoading
		{
			get => _isLoading;
			set => SetProperty(ref _isLoading, value);
		}

		public bool IsMoreLoading
		{
			get => _isMoreLoading;
			set => SetProperty(ref _isMoreLoading, value);
		}
		public List<DepartmentType> DepartmentTypes
		{
			get => _departmentTypes;
			set => SetProperty(ref _departmentTypes, value);
		}


		public DepartmentType SelectedDepartmentType
		{
			get => _selectedDepartmentType;
			set
			{
				// Setting the type reruns the search straight away with the current text and
				// active state.
				SetProperty(ref _selectedDepartmentType, value);
				Search(SearchText, value, SelectedIsActive);
			}
		}

		public bool? SelectedIsActive
		{
			get => _selectedIsActive;
			set
			{
				SetProperty(ref _selectedIsActive, value);
				Search(SearchText, SelectedDepartmentType, value);
			}
		}

		public YesNoCollection IsActiveStates
		{
			get => _isActiveStates;
			set => SetProperty(ref _isActiveStates, value);
		}

		public string SearchText
		{
			get => _searchText;
			// Setting the text alone does not search; SearchCommand or ClearSearchCommand starts
			// it.
			set => SetProperty(ref _searchText, value);
		}

		/// <summary>
		/// async void so property setters can fire it; callers cannot await it, and overlapping
		/// calls queue on _blocker.
		/// </summary>
		private async void Search(string query, DepartmentType departmentType = null, bool? isActive = null)
		{
			async Task Execute()
			{
				// Each search restarts at offset 0 and builds a fresh collection rather than
				// merging.
				_currentOffset = 0;
				// When no type is selected, DepartmentTypeEnum.Default is sent in its place.
				var result = await _departmentCacheService.SearchDepartments(query, _currentLimit, _currentOffset,
					departmentType?.Type ?? DepartmentTypeEnum.Default,isActive);

				_currentOffset += _currentLimit;

				ItemsSource = new DepartmentCollection(result, DepartmentComparer.Instance);

				_canLoadMore = result.Count >= _currentLimit;
			}

			_isSearch = true;
			_canLoadMore = true;

			// ConfigureAwait(false) means the rest, including the IsLoading changes, may continue
			// on a pool thread.
			await _blocker.WaitAsync().ConfigureAwait(false);

			IsLoading = true;
			await ServerCommandWrapperService.ServerCommandWrapperParallel(Execute);
			IsLoading = false;

			_blocker.Release();
		}

		#endregion

		#region Commands

		/// <summary>
		/// Commands are created on first access and cached in the backing field, so bindings get
		/// the same instance each time.
		/// </summary>
		public IMvxAsyncCommand SearchCommand => _searchCommand ?? (_searchCommand = new MvvmCross.Core.ViewModels.MvxAsyncCommand(async () => await ExecuteSearchCommandAsync()));
		private MvxAsyncCommand _searchCommand;

		private async Task ExecuteSearchCommandAsync()
		{
			// Search is not awaited here, so the command completes before the results arrive.
			Search(SearchText, SelectedDepartmentType, SelectedIsActive);
		}

		public IMvxAsyncCommand ClearSearchCommand => _clearSearchCommand ?? (_clearSearchCommand = new MvvmCross.Core.ViewModels.MvxAsyncCommand(async () => await ExecuteClearSearchCommandAsync()));
		private MvxAsyncCommand _clearSearchCommand;

		private async Task ExecuteClearSearchCommandAsync()
		{
			// Clearing passes an empty query but keeps the selected type and active state;
			// SearchText is emptied too so later pages use the same query.
			SearchText = string.Empty;
			Search(string.Empty, SelectedDepartmentType, SelectedIsActive);
		}

		public MvxCommand LoadMore => _loadMore ?? (_loadMore = new MvvmCross.Core.ViewModels.MvxCommand(async () =>  await ExecuteLoadMoreAsync()));
		private MvxCommand _loadMore;

		private async Task ExecuteLoadMoreAsync()
		{
			async Task Execute()
			{
				// The flag is checked inside the lock, so a LoadMore queued behind a search sees
				// that search's result.
				if (!_canLoadMore)
				{
					return;
				}

				List<DepartmentView> result;
				if (!_isSearch)
					result = await _departmentCacheService.GetDepartments(_currentLimit, _currentOffset);
				else
					result = await _departmentCacheService.SearchDepartments(SearchText, _currentLimit, _currentOffset,SelectedDepartmentType?.Type ?? DepartmentTypeEnum.Default, SelectedIsActive);

				_currentOffset += _currentLimit;

				// Merged into the existing collection with HandleRange instead of replaced,
				// keeping earlier pages.
				ItemsSource.HandleRange(result);

				_canLoadMore = result.Count >= _currentLimit;
			}

			await _blocker.WaitAsync().ConfigureAwait(false);

			IsMoreLoading = true;
			await ServerCommandWrapperService.ServerCommandWrapperParallelWithoutNotify(Execute);
			IsMoreLoading = false;

			_blocker.Release();
		}

		public IMvxAsyncCommand<DepartmentPOCO> SelectionChangedCommand => _selectionChangedCommand ?? (_selectionChangedCommand = new MvvmCross.Core.ViewModels.MvxAsyncCommand<DepartmentPOCO>(async (item) => await ExecuteSelectionChangedCommandAsync(item)));
		private MvxAsyncCommand<DepartmentPOCO> _selectionChangedCommand;

		private async Task ExecuteSelectionChangedCommandAsync(DepartmentPOCO item)
		{
			// Opens the editor in update mode for the tapped department's id.
			await NavigationService.Navigate<DepartmentViewModel, ViewModelParameter>(new ViewModelParameter(new ViewModelOperationParameter()
			{
				Operation = Common.Enums.Operation.Update,
				Id = item.Id
			}));
		}

		public IMvxAsyncCommand AddNewDepartmentCommand => _addNewDepartmentCommand ?? (_addNewDepartmentCommand = new MvvmCross.Core.ViewModels.MvxAsyncCommand(async () => await ExecuteAddNewDepartmentCommandAsync()));
		private MvxAsyncCommand _addNewDepartmentCommand;

		private async Task ExecuteAddNewDepartmentCommandAsync()
		{
			// No Id is set, since create mode starts a new department.
			await NavigationService.Navigate<DepartmentViewModel, ViewModelParameter>(new ViewModelParameter(new ViewModelOperationParameter()
			{
				Operation = Common.Enums.Operation.Create
			}));
		}

		#endregion

		#region Utils

		private async Task GetItems()
		{
			async Task Execute()
			{
				// Permission and type list are refreshed on every full load.
				CanAddItem = _permissionService.CanEditData(DataItem.Departments);
				DepartmentTypes = DepartmentTypeHelper.Departments;

				_currentOffset = 0;
				// The first page is unfiltered, read with GetDepartments rather than
				// SearchDepartments.
				var result = await _departmentCacheService.GetDepartments(_currentLimit, _currentOffset);

				_currentOffset += _currentLimit;

				ItemsSource = new DepartmentCollection(result, DepartmentComparer.Instance);

				_canLoadMore = result.Count >= _currentLimit;
			}

			await _blocker.WaitAsync().ConfigureAwait(false);

			IsLoading = true;
			await ServerCommandWrapperService.ServerCommandWrapperParallel(Execute);
			IsLoading = false;

			_blocker.Release();
		}

		#endregion

		public override void OnDestroy()
		{
			base.OnDestroy();

			// Detaches the handler subscribed in the constructor.
			_notificationHubService.OnDepartmentsChanged -= DepartmentsChanged;
		}
	}
}
