/*
 * Keeps a list of ServicePOCO items sorted by an injected comparer, as an observable collection
 * that views can bind to. ServiceView rows come in through HandleRange. If the collection is empty
 * and gets several rows, they are sorted at once and appended. Otherwise each row is placed by
 * binary search, replaced when its item needs an update, or left alone. Mutating methods run on
 * the main thread inside a lock shared with Search, which returns a copied snapshot. Order holds
 * only while items enter through these methods and not through the inherited Add or Insert.
 */
using MvvmCross.Core.ViewModels;
using System.Collections.Generic;
using System.Linq;
using welbeTra.Core.Units.Services.DbViews;
using welbeTra.Core.Common.Extensions;
using System;
using welbeTra.Core.Units.Services.Models;

namespace welbeTra.Core.Units.Services.Collections
{
    public class ServiceCollection: MvxObservableCollection<ServicePOCO>
    {
        /// <summary>
        /// Starts empty, because an empty row list makes HandleRange insert nothing.
        /// </summary>
        public ServiceCollection(IComparer<ServicePOCO> comparable): this(new List<ServiceView>(), comparable) { }

        /// <summary>
        /// Shared by the mutating methods and Search, so Search does not copy the list while one of
        /// them is changing it.
        /// </summary>
        readonly object _locker = new object();
        /// <summary>
        /// Decides every insertion point, so the same comparer must order both the initial sort and
        /// every later binary search.
        /// </summary>
        private readonly IComparer<ServicePOCO> _comparare;

        /// <summary>
        /// The input is copied to a list before sorting, so the caller's own sequence is not
        /// reordered.
        /// </summary>
        public ServiceCollection(IEnumerable<ServicePOCO> collection, IComparer<ServicePOCO> comparable)
        {
            _comparare = comparable;

            SortAndInsertPOCO(collection.ToList());
        }

        public ServiceCollection(IEnumerable<ServiceView> collection, IComparer<ServicePOCO> comparable)
        {
            _comparare = comparable;

            HandleRange(collection);
        }

        /// <summary>
        /// Example: an empty collection given three rows takes the bulk path, but given one row it
        /// goes through the loop and lands at index 0. A row matched by an existing item is
        /// replaced only when NeedUpdate reports a change.
        /// </summary>
        public void HandleRange(IEnumerable<ServiceView> list)
        {
            InvokeOnMainThread(() =>
            {
                lock (_locker)
                {
                    if (TryToInsertAll(list))
                    {
                        return;
                    }

                    foreach (var item in list)
                    {
                        // Linear scan for each row, so a batch of n rows over m items costs about
                        // n×m checks.
                        var p = this.FirstOrDefault(x => x.Equals(item));

                        if (p == null)
                        {
                            var t = new ServicePOCO(item);

                            var index = this.BinarySearch(t, _comparare);
                            // The result is negative, also for a name already present; its
                            // complement is the insertion point, from 0 to Count.
                            if (index < 0 && ~index <= Count)
                            {
                                Insert(~index, t);
                            }
                        }
                        else if (p.NeedUpdate(item))
                            FindAndInsertItem(p, item);
                    }
                }
            });
        }

        /// <summary>
        /// Copies the matches under the lock, so the caller can enumerate the result while the
        /// collection keeps changing.
        /// </summary>
        public IEnumerable<ServicePOCO> Search(Func<ServicePOCO, bool> predicate)
        {
            IEnumerable<ServicePOCO> items;

            lock (_locker)
            {
                items = this.Where(predicate).ToList();
            }

            return items;
        }

        /// <summary>
        /// Removing the item before the search keeps it from being found at its old place, so a
        /// changed sort key moves it to its new slot. An item not in the collection is ignored.
        /// </summary>
        public void RefreshItem(ServicePOCO obj)
        {
            InvokeOnMainThread(() =>
            {
                lock (_locker)
                {
                    var i = IndexOf(obj);
                    if (i == -1) return;

                    Remove(obj);

                    int index = this.BinarySearch(obj, _comparare);

                    // If another item compares equal, the item is reinserted beside it.
                    if (index < 0)
                        Insert(~index, obj);
                }
            });
        }

        /// <summary>
        /// Each id costs a linear scan, and ids with no match are skipped.
        /// </summary>
        public void Remove(IEnumerable<string> ids)
        {
            InvokeOnMainThread(() =>
            {
                lock (_locker)
                {
                    foreach (var id in ids)
                    {
                        var item = this.FirstOrDefault(x => x.Id == id);

                        if (item != null)
                            Remove(item);
                    }
                }
            });
        }

        /// <summary>
        /// Hides the base method rather than overriding it, so a call through a base-type reference
        /// clears without the lock or the thread switch.
        /// </summary>
        public new void Clear()
        {
            InvokeOnMainThread(() =>
            {
                lock (_locker)
                {
                    base.Clear();
                }
            });
        }

        /// <summary>
        /// Bulk path only for an empty collection and more than one row: sorting once and appending
        /// keeps the order without a search per row. Returns false otherwise, which leaves the rows
        /// to the per-row loop.
        /// </summary>
        bool TryToInsertAll(IEnumerable<ServiceView> list)
        {
            if (Count == 0 && list.Count() > 1)
            {
                SortAndInsertPOCO(list.Select(x => new ServicePOCO(x)).ToList());

                return true;
            }

            return false;
        }

        /// <summary>
        /// Sorts the given list in place and appends its items. Both callers reach this with an
        /// empty collection, so appending in sorted order leaves the whole collection sorted.
        /// </summary>
        void SortAndInsertPOCO(List<ServicePOCO> list)
        {
            list.Sort(_comparare);
            foreach (var el in list)
                Add(el);
        }

        /// <summary>
        /// Replaces the old item with a fresh one from the row, placed by its new sort key, beside
        /// an equal name if one already exists.
        /// </summary>
        void FindAndInsertItem(ServicePOCO foundItem, ServiceView entity)
        {
            // foundItem comes from this collection in HandleRange, so the index found here is a
            // real position.
            var index = IndexOf(foundItem);

            RemoveAt(index);

            var poco = new ServicePOCO(entity);
            var newIndex = this.BinarySearch(poco, _comparare);
            if (newIndex < 0)
                Insert(~newIndex, poco);
        }

        /// <summary>
        /// Inserts in sort order without locking or switching thread; an item comparing equal to an
        /// existing one goes beside it.
        /// </summary>
        public void InsertItem(ServicePOCO foundItem)
        {
            // This method neither locks nor switches thread, so callers that need either must do
            // it themselves.
            var newIndex = this.BinarySearch(foundItem, _comparare);
            if (newIndex < 0)
                Insert(~newIndex, foundItem);
        }
    }
}
