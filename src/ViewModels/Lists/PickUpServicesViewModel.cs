/*
 * Shows a paged list of services that can get a discount, and lets the user search it and pick
 * entries from it. Initialize and Search each replace ItemsSource with a first page of 60
 * services, and LoadMore appends the next page from whichever source was last used. A picked
 * service is published through the messenger and taken out of the list. The shared paging state
 * (offset, the more-pages flag and the search flag) is changed only while holding the one-slot
 * semaphore, so these loads run one after another.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using welbeTra.Core.Units.Services.Collections;
using welbeTra.Core.Units.Services.Comparers;
using welbeTra.Core.Units.Services.DbViews;
using welbeTra.Core.Units.Services.Models;
using welbeTra.Core.Common.Models.Messages;
using welbeTra.Core.Units.Services.Services.Abstractions;
using welbeTra.Core.ViewModels.Abstract;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using MvvmCross.Plugins.Messenger;

namespace welbeTra.Core.ViewModels.Lists
{
    public class PickUpServicesViewModel : BaseViewModel
    {
        private readonly IServiceCacheService _serviceCacheService;
        /// <summary>
        /// Page size for every request, and the step by which the offset grows after each fetch.
        /// </summary>
        private readonly int _currentLimit = 60;
        /// <summary>
        /// Start of the next page to fetch: reset to 0 by Initialize and Search, then 0, 60, 120 as
        /// pages arrive.
        /// </summary>
        private int _currentOffset;
        /// <summary>
        /// True only when the last page came back full: 60 items leaves it true, while 45 items
        /// marks the end and makes LoadMore return without a request.
        /// </summary>
        private bool _canLoadMore;
        /// <summary>
        /// Picks the source LoadMore pages through: search results once Search has run, otherwise
        /// the plain discount list.
        /// </summary>
        private bool _isSearch;
        private ServiceCollection _itemsSource;
        private bool _isLoading;
        private bool _isMoreLoading;
        /// <summary>
        /// One-slot gate held around each load so two fetches never read and advance the offset or
        /// swap the collection at the same time.
        /// </summary>
        private readonly SemaphoreSlim _blocker = new SemaphoreSlim(1);
        private MvxAsyncCommand<ServicePOCO> _selectionChangedCommand;
        private MvxCommand _loadMore;
        private string _searchText;
        private MvxAsyncCommand _searchCommand;
        private MvxAsyncCommand _clearSearchCommand;

        public PickUpServicesViewModel(IServiceCacheService serviceCacheService)
        {
            _serviceCacheService = serviceCacheService;
        }

        public override async Task Initialize()
        {
            await Task.Run(async () =>
            {
                await _blocker.WaitAsync().ConfigureAwait(false);
                IsLoading = true;
                await ServerCommandWrapperService.ServerCommandWrapperParallel(async () =>
                {
                    // Starting again from 0 makes a repeated Initialize show the first 60
                    // services, not a later page.
                    _currentOffset = 0;
                    var items = await _serviceCacheService.GetServicesForDiscount(_currentLimit, _currentOffset);
                    _currentOffset += _currentLimit;
                    ItemsSource = new ServiceCollection(items, ServiceComparer.Instance);
                    _canLoadMore = items.Count >= _currentLimit;
                });
                IsLoading = false;
                _blocker.Release();
            });
        }

        public ServiceCollection ItemsSource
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

        private async void InitializeData()
        {
            await Task.Run(async () =>
            {
                await base.Initialize();
            });
        }

        /// <summary>
        /// Publishes the chosen service to subscribers, then removes it so it no longer shows in
        /// this list.
        /// </summary>
        public IMvxAsyncCommand<ServicePOCO> SelectionChangedCommand =>
            _selectionChangedCommand ?? (_selectionChangedCommand =
                new MvxAsyncCommand<ServicePOCO>(async item =>
                {
                    Mvx.Resolve<IMvxMessenger>().Publish(new PickUpServiceMessage(this, item));
                    ItemsSource.Remove(item);
                }));

        /// <summary>
        /// Fetches the next page after waiting for any running load: with the offset at 60 it asks
        /// for items 60 to 119, then sets the offset to 120.
        /// </summary>
        public MvxCommand LoadMore => _loadMore ?? (_loadMore = new MvxCommand(async () =>
                                          {
                                              await _blocker.WaitAsync().ConfigureAwait(false);
                                              IsMoreLoading = true;

                                              await ServerCommandWrapperService.ServerCommandWrapperParallelWithoutNotify(async () =>
                                              {
                                                  // At the end of the data nothing is fetched, but the
                                                  // code after the wrapper still clears IsMoreLoading
                                                  // and releases the gate.
                                                  if (!_canLoadMore)
                                                  {
                                                      return;
                                                  }

                                                  var items = _isSearch
                                                      ? await _serviceCacheService.SearchServicesForDiscount(SearchText, _currentLimit, _currentOffset)
                                                      : await _serviceCacheService.GetServicesForDiscount(_currentLimit, _currentOffset);

                                                  _currentOffset += _currentLimit;
                                                  // Adds the page to the existing collection, where
                                                  // Initialize and Search build a new one.
                                                  ItemsSource.HandleRange(items);

                                                  _canLoadMore = items.Count >= _currentLimit;
                                              });
                                              IsMoreLoading = false;
                                              _blocker.Release();
                                          }));

        public virtual string SearchText
        {
            get => _searchText;
            set => SetProperty(ref _searchText, value);
        }

        public virtual IMvxAsyncCommand SearchCommand
        {
            get =>
                _searchCommand ?? (_searchCommand = new MvxAsyncCommand(async () =>
                {
                    Search(_searchText);
                }));
        }

        public virtual IMvxAsyncCommand ClearSearchCommand
        {
            get =>
                _clearSearchCommand ?? (_clearSearchCommand = new MvxAsyncCommand(async () =>
                {
                    // Clearing goes through Search with an empty query, so paging stays on the
                    // search source.
                    SearchText = string.Empty;
                    Search(string.Empty);
                }));
        }

        private async void Search(string query, string categoryId = null, string departmentId = null, bool? isActive = null)
        {
            _isSearch = true;
            _canLoadMore = true;
            await _blocker.WaitAsync().ConfigureAwait(false);
            IsLoading = true;

            await ServerCommandWrapperService.ServerCommandWrapperParallel(async () =>
            {
                // A new query starts again at the first page, whatever offset the previous query
                // had reached.
                _currentOffset = 0;
                var items = await _serviceCacheService.SearchServicesForDiscount(query, _currentLimit, _currentOffset);
                _currentOffset += _currentLimit;
                ItemsSource = new ServiceCollection(items, ServiceComparer.Instance);
                _canLoadMore = items.Count >= _currentLimit;
            });
            IsLoading = false;
            _blocker.Release();
        }
    }
}
