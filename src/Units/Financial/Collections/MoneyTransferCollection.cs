/*
 * Keeps money transfer items in the order set by the comparer it is given, building
 * MoneyTransferPOCO items from incoming MoneyTransferView records. HandleRange, RefreshItem,
 * Remove and Clear each run on the main thread inside a lock on _locker, and Search reads under
 * the same lock. When the collection is empty and several records arrive at once, they are sorted
 * and added in bulk. Otherwise each record is matched against the existing items and is inserted
 * at a binary-search position, replaced if it needs an update, or left alone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MvvmCross.Core.ViewModels;
using welbeTra.Core.Common.Extensions;
using welbeTra.Core.Units.Financial.Models;

namespace welbeTra.Core.Units.Financial.Collections
{
    public class MoneyTransferCollection : MvxObservableCollection<MoneyTransferPOCO>
    {
        private readonly object _locker = new object();
        private readonly IComparer<MoneyTransferPOCO> _comparer;

        /// <summary>
        /// Passes an empty view list, so HandleRange finds nothing to insert.
        /// </summary>
        public MoneyTransferCollection(IComparer<MoneyTransferPOCO> comparable)
            : this(new List<MoneyTransferView>(), comparable)
        {

        }

        /// <summary>
        /// Fills the collection directly from already built items, without going through the main
        /// thread or the lock.
        /// </summary>
        public MoneyTransferCollection(IEnumerable<MoneyTransferPOCO> collection, IComparer<MoneyTransferPOCO> comparable)
        {
            _comparer = comparable;
            SortAndInsertPOCO(collection.ToList());
        }

        public MoneyTransferCollection(IEnumerable<MoneyTransferView> collection, IComparer<MoneyTransferPOCO> comparable)
        {
            _comparer = comparable;
            HandleRange(collection);
        }

        public void HandleRange(IEnumerable<MoneyTransferView> list)
        {
            InvokeOnMainThread(() =>
            {
                lock (_locker)
                {
                    // The bulk path only applies when the collection is empty and more than one
                    // record arrives; a single record takes the per-item path below.
                    if (TryToInsertAll(list)) return;

                    foreach (var item in list)
                    {
                        // Matching relies on MoneyTransferPOCO.Equals being compared against a
                        // view record.
                        var p = this.FirstOrDefault(x => x.Equals(item));

                        if (p == null)
                        {                            
                            var obj = new MoneyTransferPOCO(item);

                            var index = this.BinarySearch(obj, _comparer);

                            // The result is never non-negative: an item comparing equal gives the
                            // complement of its position, so the new one goes beside it.
                            if (index >= 0) continue;

                            // A position past Count is skipped, so that record is dropped.
                            if (~index > Count) continue;

                            Insert(~index, obj);
                        }
                        else if (p.NeedUpdate(item))
                            FindAndInsertItem(p, item);
                    }
                }
            });            
        }

        /// <summary>
        /// Returns a copy made under the lock, so callers can enumerate it while the collection
        /// keeps changing.
        /// </summary>
        public IEnumerable<MoneyTransferPOCO> Search(Func<MoneyTransferPOCO, bool> predicate)
        {
            lock(_locker)
            {
                return this.Where(predicate).ToList();
            }
        }

        /// <summary>
        /// Used after an item's sort keys change: the item is taken out and put back so the
        /// ordering still holds. Items not in the collection are ignored.
        /// </summary>
        public void RefreshItem(MoneyTransferPOCO obj)
        {
            InvokeOnMainThread(() =>
            {
                lock (_locker)
                {
                    var index = IndexOf(obj);

                    if (index == -1) return;

                    Remove(obj);

                    var insertIndex = this.BinarySearch(obj, _comparer);

                    // If another item compares equal, the refreshed one is put back beside it.
                    if (insertIndex < 0) Insert(~insertIndex, obj);
                }
            });
        }

        /// <summary>
        /// Each id removes only its first match, and ids with no match are skipped.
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

                        if (item != null) Remove(item);
                    }
                }
            });
        }

        /// <summary>
        /// Hides the base Clear so that clearing also goes through the main thread and the lock.
        /// </summary>
        public void Clear()
        {
            InvokeOnMainThread(() =>
            {
                lock (_locker)
                {
                    base.Clear();
                }
            });
        }

        private bool TryToInsertAll(IEnumerable<MoneyTransferView> list)
        {
            if (this.Count == 0 && list.Count() > 1)
            {
                SortAndInsertPOCO(list.Select(x => new MoneyTransferPOCO(x)).ToList());
                return true;
            }
            else return false;
        }

        /// <summary>
        /// Sorts the given list in place, then adds the items in that order, so the collection
        /// starts out sorted.
        /// </summary>
        private void SortAndInsertPOCO(List<MoneyTransferPOCO> list)
        {
            list.Sort(_comparer);
            list.ForEach(Add);
        }

        /// <summary>
        /// Replaces the stale item with a new one built from the record, then places it by binary
        /// search so the order reflects the updated values.
        /// </summary>
        private void FindAndInsertItem(MoneyTransferPOCO foundItem, MoneyTransferView entity)
        {
            var index = IndexOf(foundItem);
            RemoveAt(index);
            var obj = new MoneyTransferPOCO(entity);
            var insertIndex = this.BinarySearch(obj, _comparer);
            // As in RefreshItem, the updated item goes beside an equal-comparing neighbour.
            if (insertIndex < 0) Insert(~insertIndex, obj);
        }
    }
}
