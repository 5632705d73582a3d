/*
 * Backs a paged, filterable list of discounts: Initialize loads the first page from the discount
 * cache, LoadMore appends further pages, and Search replaces the list with results filtered by
 * text, discount type and active state. The three paths share the paging state (_currentOffset,
 * _currentLimit, _canLoadMore, _isSearch), and a one-slot semaphore makes them run one at a time.
 * Discount changes pushed by the notification hub are merged into the current list or removed from
 * it according to the active filters. The subscription made in the constructor is dropped in
 * OnDestroy.
 */
using MvvmCross.Core.ViewModels;
using welbeTra.Core.Common.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using welbeTra.Core.ViewModels.Abstract;
using welbeTra.Core.ViewModels.Units;
using welbeTra.Core.Common.Enums;
using System.Linq;
using System.Threading;
using welbeTra.Core.Units.Discounts.Collections;
using welbeTra.Core.Units.Discounts.Comparers;
using welbeTra.Core.Common.Collections;
using welbeTra.Core.Common.Abstractions;
using welbeTra.Core.Units.Discounts.Models;
using welbeTra.Core.Units.Discounts.DbViews;
using welbeTra.Core.Units.Discounts.Services.Abstractions;
using welbeTra.Core.Units.Permissions.Abstractions;
using welbeTra.Core.Units.Permissions.Enums;
using welbeTra.Core.Units.Discounts.Enums;
using welbeTra.Core.Units.Discounts.Helpers;
using welbeTra.Core.Common.Extensions;

namespace welbeTra.Core.ViewModels.Lists
{
	public class DiscountsListViewModel : BaseViewModel
	{
        private readonly INotificationHubService _notificationHubService;
        private readonly IDiscountCacheService _discountCacheService;
        private readonly IPermissionService _permissionService;
        

        /// <summary>
        /// Page size for every request. After each load the offset moves forward by this amount,
        /// and a page with fewer items than this marks the end of the data.
        /// </summary>
        private int _currentLimit = 60;
        /// <summary>
        /// Start of the next page to request; Initialize and Search reset it to 0.
        /// </summary>
        private int _currentOffset;

        private bool _canLoadMore;
        /// <summary>
        /// Only Search sets this, and nothing here clears it, so once a search has run, LoadMore
        /// pages through SearchDiscounts instead of GetDiscounts.
        /// </summary>
        private bool _isSearch;

        private bool         _canAddItem;
        private DiscountCollection _itemsSource;
        private bool              _isLoading;
        private bool              _isMoreLoading;

        private List<DiscountType> _discountTypes;
        private DiscountType       _selectedDiscountType;

        private string _searchText;
        
        /// <summary>
        /// Allows one holder at a time, so Initialize, LoadMore and Search never interleave their
        /// updates to the offset and ItemsSource.
        /// </summary>
        private readonly SemaphoreSlim _blocker = new SemaphoreSlim(1);
        /// <summary>
        /// Starts as true; DiscountsChanged compares each pushed discount's IsActive with this
        /// value.
        /// </summary>
        private bool? _selectedIsActive = true;

        private MvxAsyncCommand<DiscountPOCO> _selectionChangedCommand;
        private MvxCommand                    _loadMore;
        private MvxAsyncCommand               _addNewDiscountCommand;
        private MvxAsyncCommand               _searchCommand;
        private MvxAsyncCommand               _clearSearchCommand;
        private YesNoCollection _isActiveStates = new YesNoCollection();

        public DiscountsListViewModel(INotificationHubService notificationHubService, IDiscountCacheService discountCacheService, IPermissionService permissionService)
        {
            _notificationHubService = notificationHubService;
            _discountCacheService = discountCacheService;
            _permissionService = permissionService;
            // Subscribed here and unsubscribed in OnDestroy, so pushed changes reach the list only
            // while the view model is alive.
            _notificationHubService.OnDiscountsChanged += DiscountsChanged;
        }

        protected override void RefreshLocale()
        {
            Title = GetText("DiscountsTitle");
            base.RefreshLocale();
        }
        /// <summary>
        /// Splits a pushed batch by the current filters. A discount is kept when its IsActive
        /// equals SelectedIsActive, its name contains at least one search word (string.Contains,
        /// case-sensitive) and its type matches the selected type or no type is selected. For
        /// example, with SelectedIsActive true and no search text or type, an active discount is
        /// kept and an inactive one has its id removed.
        /// </summary>
        private void DiscountsChanged(object sender, IEnumerable<DiscountView> discounts)
        {
            if (discounts == null || !discounts.Any())
                return;
            string[] searchParts = this.SearchText?.SearchWords();
            var discountsForCurrentFilter = discounts.Where(x => x.IsActive == SelectedIsActive &&
                                          (searchParts == null || searchParts.Any(s => x.Name.Contains(s))) &&
                                          (SelectedDiscountType == null || SelectedDiscountType.Type == x.Type)).ToList();
            
            // This predicate is the exact negation of the one above, so each discount lands in
            // exactly one of the two lists.
            var discountsToRemoveIds = discounts.Where(x => x.IsActive != SelectedIsActive ||
                                           !(searchParts == null || searchParts.Any(s => x.Name.Contains(s))) ||
                                           (SelectedDiscountType != null && !(SelectedDiscountType.Type == x.Type))).Select(x => x.Id).ToList();

            // Pushes that arrive before Initialize has built the collection are dropped.
            if (ItemsSource == null)
                return;
            // Removal runs before HandleRange, so discounts that no longer match leave the list
            // before the matching ones are passed to the collection.
            ItemsSource.Remove(discountsToRemoveIds);
               ItemsSource.HandleRange(discountsForCurrentFilter);
            
        }
		/// <summary>
		/// Runs on a thread-pool task and holds the semaphore while it loads the first unfiltered
		/// page, so a Search or LoadMore started meanwhile waits for it.
		/// </summary>
		public async override Task Initialize()
        {
            await Task.Run(async () => {
                await _blocker.WaitAsync().ConfigureAwait(false);

                IsLoading = true;

                await ServerCommandWrapperService.ServerCommandWrapperParallel(async () =>
                {
                    CanAddItem = _permissionService.CanEditData(DataItem.Discounts);
                    DiscountTypes = DiscountTypeHelper.DiscountTypes;
                    _currentOffset = 0;

                    var discounts =await _discountCacheService.GetDiscounts(_currentLimit, _currentOffset);

                    // After the first page the offset is 60, which is where the next LoadMore
                    // request starts.
                    _currentOffset = _currentOffset + _currentLimit;

                    ItemsSource = new DiscountCollection(discounts, DiscountComparer.Instance);

                    // A full page of 60 means more items may exist; a short page, such as 45
                    // items, ends paging.
                    _canLoadMore = discounts.Count >= _currentLimit;
                });

                IsLoading = false;

                _blocker.Release();
            });
		}

 
        #region Properies
        public bool CanAddItem
        {
            get => _canAddItem;
            set => SetProperty(ref _canAddItem, value);
        }


        public DiscountCollection ItemsSource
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
        public List<DiscountType> DiscountTypes
        {
            get => _discountTypes;
            set => SetProperty(ref _discountTypes, value);
        }


        public DiscountType SelectedDiscountType
        {
            get => this._selectedDiscountType;
            set
            {
                SetProperty(ref _selectedDiscountType, value);
                // Every assignment starts a new search, even when the value is unchanged, because
                // SetProperty's result is not checked. Search is async void, so the setter returns
                // before the search finishes.
                Search(SearchText, value, this._selectedIsActive);
            }
        }

        public string SearchText
        {
            get => _searchText;
            set => SetProperty(ref _searchText, value);
        }


        #endregion




        #region Commands
        public IMvxAsyncCommand<DiscountPOCO> SelectionChangedCommand => _selectionChangedCommand ?? (_selectionChangedCommand = new MvxAsyncCommand<DiscountPOCO>(async item =>
        {
            // Opens the discount screen in update mode for the chosen item's Id.
            await NavigationService.Navigate<DiscountViewModel, ViewModelParameter>(new ViewModelParameter(new ViewModelOperationParameter { Operation = Operation.Update, Id = item.Id }));
        }));


        /// <summary>
        /// Appends the next page. When the last page was short it skips the fetch but still clears
        /// IsMoreLoading and releases the semaphore.
        /// </summary>
        public MvxCommand LoadMore => _loadMore ?? (_loadMore = new MvxCommand(async () =>
        {
            await _blocker.WaitAsync().ConfigureAwait(false);

            IsMoreLoading = true;

            await ServerCommandWrapperService.ServerCommandWrapperParallelWithoutNotify(async () =>
            {
                List<DiscountView> discounts;

                if (!_canLoadMore)     
                {
                    return;
                }

                // In search mode the request carries the current SearchText, the selected type
                // (Default when none is selected) and SelectedIsActive at the current offset.
                if (_isSearch)
                    discounts = await _discountCacheService.SearchDiscounts(SearchText, _currentLimit, _currentOffset, SelectedDiscountType?.Type ?? DiscountTypeEnum.Default, SelectedIsActive);
                else
                    discounts = await _discountCacheService.GetDiscounts(_currentLimit, _currentOffset);


                _currentOffset = _currentOffset + _currentLimit;

                // The new page goes into the existing collection instead of replacing it, unlike
                // Initialize and Search.
                ItemsSource.HandleRange(discounts);

                _canLoadMore = discounts.Count >= _currentLimit;
            });

            IsMoreLoading = false;

            _blocker.Release();
        }));


       



        /// <summary>
        /// Restarts paging from offset 0 with the given filters and replaces ItemsSource with a new
        /// DiscountCollection, which discards any pages loaded earlier.
        /// </summary>
        private async void Search(string query, DiscountType type,bool? isActive=null)
        {
            _isSearch = true;
            // Both flags are set before the semaphore is taken; once the first page arrives,
            // _canLoadMore is set again from its size.
            _canLoadMore = true;

            await _blocker.WaitAsync().ConfigureAwait(false);

            IsLoading = true;

            await ServerCommandWrapperService.ServerCommandWrapperParallel(async () =>
            {
                _currentOffset = 0;

                // A null type becomes DiscountTypeEnum.Default for the request.
                var discounts = await _discountCacheService.SearchDiscounts(query, _currentLimit, _currentOffset,type?.Type ?? DiscountTypeEnum.Default,isActive);

                _currentOffset = _currentOffset + _currentLimit;

                ItemsSource = new DiscountCollection(discounts, DiscountComparer.Instance);
                
                _canLoadMore = discounts.Count >= _currentLimit;
            });

            IsLoading = false;

            _blocker.Release();
        }

        public IMvxAsyncCommand AddNewDiscountCommand => _addNewDiscountCommand ?? (_addNewDiscountCommand = new MvxAsyncCommand(async () =>
        {
            // Opens the discount screen in create mode, with no Id.
            await NavigationService.Navigate<DiscountViewModel, ViewModelParameter>(new ViewModelParameter(new ViewModelOperationParameter { Operation = Operation.Create }));
        }));

        public IMvxAsyncCommand SearchCommand => _searchCommand ?? (_searchCommand = new MvxAsyncCommand(async () =>
        {
            // Search is not awaited, so the command completes as soon as the search has started.
            Search(_searchText, this._selectedDiscountType, this._selectedIsActive);
        }));

        public IMvxAsyncCommand ClearSearchCommand => _clearSearchCommand ?? (_clearSearchCommand = new MvxAsyncCommand(async () =>
        {
            // Clearing empties SearchText and runs a search with an empty query but keeps the type
            // and active filters.
            SearchText = string.Empty;
            Search(string.Empty, _selectedDiscountType, this._selectedIsActive);
        }));
        public bool? SelectedIsActive
        {
            get => this._selectedIsActive;
            set
            {
                SetProperty(ref _selectedIsActive, value);
                // As with SelectedDiscountType, every assignment starts a new search, here with
                // the new active state and the current text and type.
                Search(SearchText, _selectedDiscountType,value);
            }
        }
        public YesNoCollection IsActiveStates
        {
            get => this._isActiveStates;
            set => SetProperty(ref _isActiveStates, value);
        }
        #endregion

        public override void OnDestroy()
        {
            base.OnDestroy();
            _notificationHubService.OnDiscountsChanged -= DiscountsChanged;
        }
    }
}
