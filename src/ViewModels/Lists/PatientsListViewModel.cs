using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using welbeTra.Core.Common.Abstractions;
using welbeTra.Core.Common.Enums;
using welbeTra.Core.Common.Models.ViewModelParameters;
using welbeTra.Core.Units.Patients.Collections;
using welbeTra.Core.Units.Patients.Comparers;
using welbeTra.Core.Units.Patients.Models;
using welbeTra.Core.ViewModels.Abstract;
using welbeTra.Core.ViewModels.Units;
using MvvmCross.Core.ViewModels;
using welbeTra.Core.Common.Extensions;

namespace welbeTra.Core.ViewModels.Lists
{
	public class PatientsListViewModel : BaseViewModel
	{
		private readonly INotificationHubService _notificationHubService;
		private readonly welbeTra.Core.Units.Patients.Services.Abstractions.IPatientCacheService _patientCacheService;

		private int _currentOffset;
		private int _currentLimit = 60;
		private bool _canLoadMore;

		private bool _isSearch;

		private IMvxAsyncCommand _addNewPatientCommand;
		private IMvxAsyncCommand<PatientPOCO> _selectionChangedCommand;

		private PatientsCollection _itemsSource;
		private bool _isLoading;
		private bool _isMoreLoading;
		private MvxCommand _loadMore;

		private IMvxAsyncCommand _searchCommand;
		private IMvxAsyncCommand _clearSearchCommand;
		private string _searchText;

		/*
        * NOTA: Esto se implemente para proteger la entrada de peticiones de búsqueda en el caso de que el usuario ejecute varias búsquedas
        *       de forma simultanea, lo que causaba inconsistencia en las listas cargadas, doble búsqueda y consumo exessivo de recursos.
        * NOTA: Este problema se solucinó con este mecanismo de bloqueo, donde hasta que no se haga la petición no se puede ejecutar otra, pues no se permite mas de un hilo de ejecución.
        * NOTA: Para hacer esto se usa un semaforo con resource counting con un numero máximo de recursos de 1, y se usan WaitAsync() y Release() para tomar o liberar el recurso.
        */
		private readonly SemaphoreSlim _blocker = new SemaphoreSlim(1);

		public PatientsListViewModel(
			welbeTra.Core.Units.Patients.Services.Abstractions.IPatientCacheService patientCacheService, 
			INotificationHubService notificationHubService)
		{
			_patientCacheService = patientCacheService;
			_notificationHubService = notificationHubService;
			// The handler stays attached until OnDestroy removes it. Until then the service keeps
			// this view model reachable and keeps updating its list.
			_notificationHubService.OnPatientsChanged += PatientsChanged;
		}

		protected override void RefreshLocale()
		{
			Title = GetText("PatientsTitle");
			base.RefreshLocale();
		}

		/// <summary>
		/// Live updates are filtered against the current SearchText: patients matching any word are
		/// added or updated, and non-matching ones are removed by Id. With no search text, every
		/// pushed patient is added and nothing is removed.
		/// </summary>
		private void PatientsChanged(object sender, System.Collections.Generic.IEnumerable<welbeTra.Core.Units.Patients.Entities.PatientEntity> patients)
		{
			if (patients == null || !patients.Any())
				return;

			// Doubled spaces yield no empty parts. An empty SearchText gives one empty part, which
			// matches every patient through Contains, so every pushed patient is kept.
			var searchParts = SearchText?.SearchWords();
			var toAdd = patients
				.Where(x =>
					searchParts == null ||
					searchParts.Any(s => x.Name.Contains(s)) ||
					searchParts.Any(s => x.LastName?.Contains(s) ?? false) ||
					searchParts.Any(s => x.PaternalName?.Contains(s) ?? false) ||
					searchParts.Any(s => x.Phone?.Contains(s) ?? false)
				)
				.ToList();

			var toDelete = patients
				.Where(x =>
					searchParts != null && (
						!searchParts.Any(s => x.Name.Contains(s)) &&
						!searchParts.Any(s => x.LastName?.Contains(s) ?? false) &&
						!searchParts.Any(s => x.PaternalName?.Contains(s) ?? false) &&
						!searchParts.Any(s => x.Phone?.Contains(s) ?? false)
					)
				)
				.Select(x => x.Id)
				.ToList();

			// Removal runs before HandleRange, so a patient that stops matching the search leaves
			// the list rather than being updated in place.
			if (ItemsSource == null)
				return;
			ItemsSource.Remove(toDelete);
			ItemsSource.HandleRange(toAdd);
		}

		public override async Task Initialize()
		{
			// The whole first load runs off the calling thread and holds the semaphore, so a
			// search or page fetch started meanwhile waits until the first page has arrived.
			await Task.Run(async () =>
			{
				await _blocker.WaitAsync().ConfigureAwait(false);
				IsLoading = true;

				await ServerCommandWrapperService.ServerCommandWrapperParallel(async () =>
				{
					_currentOffset = 0;

					var items = await _patientCacheService.GetPatients(_currentLimit, _currentOffset);
					_currentOffset += _currentLimit;
					ItemsSource = new PatientsCollection(items, PatientComparer.Instance);

					_canLoadMore = items.Count >= _currentLimit;
				});

				IsLoading = false;
				_blocker.Release();
			});
		}

		public IMvxAsyncCommand AddNewPatientCommand
		{
			get
			{
				return _addNewPatientCommand ?? (_addNewPatientCommand = new MvxAsyncCommand(async () =>
				{
					await NavigationService.Navigate<PatientViewModel, ViewModelParameter>(new ViewModelParameter(
						new EditDoctorPatientOperationParameter
						{
							Operation = Operation.Create,
							FilledData = SearchText
						}));
				}));
			}
		}

		public IMvxAsyncCommand<PatientPOCO> SelectionChangedCommand
		{
			get
			{
				return _selectionChangedCommand ?? (_selectionChangedCommand = new MvxAsyncCommand<PatientPOCO>(async item =>
				{
					await NavigationService.Navigate<PatientViewModel, ViewModelParameter>(new ViewModelParameter(
						new EditDoctorPatientOperationParameter
						{
							Operation = Operation.Update,
							Id = item.Id
						}));
				}));
			}
		}

		public PatientsCollection ItemsSource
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

		public MvxCommand LoadMore => _loadMore ?? (_loadMore = new MvxCommand(
		async () =>
		{
			await _blocker.WaitAsync().ConfigureAwait(false);
			IsMoreLoading = true;

			await ServerCommandWrapperService.ServerCommandWrapperParallelWithoutNotify(async () =>
			{
				if (!_canLoadMore)
				{
					return;
				}

				// Paging continues the same way the list was filled. After any search, including a
				// cleared one, pages come from SearchPatients with the current SearchText.
				var items = _isSearch
					? await _patientCacheService.SearchPatients(SearchText, _currentLimit, _currentOffset)
					: await _patientCacheService.GetPatients(_currentLimit, _currentOffset);

				// The offset advances by the limit and not by the number of items returned. This
				// is sound only because paging stops after any page shorter than the limit.
				_currentOffset += _currentLimit;
				ItemsSource.HandleRange(items);
				_canLoadMore = items.Count >= _currentLimit;
			});

			IsMoreLoading = false;
			_blocker.Release();
		}));

		public IMvxAsyncCommand SearchCommand
		{
			get
			{
				return _searchCommand ?? (_searchCommand = new MvxAsyncCommand(async () => Search(SearchText)));
			}
		}

		public IMvxAsyncCommand ClearSearchCommand
		{
			get
			{
				// Clearing empties SearchText and runs an empty-query search.
				return _clearSearchCommand ?? (_clearSearchCommand = new MvxAsyncCommand(async () => { SearchText = string.Empty; Search(string.Empty); }));
			}
		}

		public string SearchText
		{
			get => _searchText;
			set => SetProperty(ref _searchText, value);
		}

		public async void Search(string query)
		{
			// These flags are set before the semaphore is taken, so they change while another load
			// may still be running.
			_isSearch = true;
			_canLoadMore = true;

			// Only one load, page fetch or search can hold the semaphore at a time. A later search
			// waits here, then replaces the list with its own results.
			await _blocker.WaitAsync().ConfigureAwait(false);
			IsLoading = true;

			await ServerCommandWrapperService.ServerCommandWrapperParallel(async () =>
			{
				_currentOffset = 0;

				var items = await _patientCacheService.SearchPatients(query, _currentLimit, _currentOffset);

				_currentOffset += _currentLimit;
				ItemsSource?.Clear();
				// A new collection is assigned instead of refilling the old one, so bindings
				// receive a single property change for the whole result set.
				ItemsSource = new PatientsCollection(items, PatientComparer.Instance);

				// A short page means the end was reached. For example, 45 items with a limit of 60
				// stops further paging, while exactly 60 allows one more request, which may come
				// back empty.
				_canLoadMore = items.Count >= _currentLimit;
			});

			IsLoading = false;
			_blocker.Release();
		}

		public override void OnDestroy()
		{
			base.OnDestroy();
			_notificationHubService.OnPatientsChanged -= PatientsChanged;
		}
	}
}
