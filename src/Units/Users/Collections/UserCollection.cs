/*
 * Keeps an observable list of UserPOCO items sorted by an injected comparer and merges batches of
 * UserView rows into it. HandleRange, RefreshItem, Remove and Clear switch to the main thread and
 * take _locker. Search takes the same lock on the caller's thread. When the list is empty and a
 * batch has more than one row, the whole batch is sorted and added at once. Otherwise each row is
 * matched with Equals against the items already held. A new row is inserted at its binary-search
 * position, and a matched item is replaced if NeedUpdate reports a change. The constructors fill
 * the list directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using welbeTra.Core.Common.Extensions;
using welbeTra.Core.Units.Users.DbViews;
using welbeTra.Core.Units.Users.Models;
using MvvmCross.Core.ViewModels;

namespace welbeTra.Core.Units.Users.Collections
{
    public class UserCollection : MvxObservableCollection<UserPOCO>
    {
        /// <summary>
        /// Every sort and binary search uses this comparer, so the list stays sorted only if it
        /// keeps a consistent order.
        /// </summary>
        readonly IComparer<UserPOCO> _comparare;

        public UserCollection(IComparer<UserPOCO> comparable)
            : this(new List<UserView>(), comparable)
        {
        }

        /// <summary>
        /// Field initializers run before any constructor body, so the lock exists even though the
        /// field is declared after the first constructor.
        /// </summary>
        readonly object _locker = new object();

        /// <summary>
        /// Sorts and adds synchronously, with no hop to the main thread.
        /// </summary>
        public UserCollection(IEnumerable<UserPOCO> collection, IComparer<UserPOCO> comparable)
        {
            _comparare = comparable;
            SortAndInsertPOCO(collection.ToList());
        }

        public UserCollection(IEnumerable<UserView> collection, IComparer<UserPOCO> comparable)
        {
            _comparare = comparable;
            // An empty batch adds nothing: TryToInsertAll needs more than one row, and the loop
            // has nothing to run over.
            HandleRange(collection);
        }

        public void HandleRange(IEnumerable<UserView> list)
        {
            InvokeOnMainThread(() =>
            {
                lock (_locker)
                {
                    // If it returns true the batch is already in the list, and the per-item merge
                    // below must not run, or every row would be added twice.
                    if (TryToInsertAll(list))
                        return;

                    foreach (var item in list)
                    {
                        // This is a linear scan for each row, so merging n rows into m items costs
                        // about n times m comparisons.
                        var p = this.FirstOrDefault(x => x.Equals(item));

                        if (p == null)
                        {
                            var userPOCO = new UserPOCO(item);
                            var index = this.BinarySearch(userPOCO, _comparare);

                            // The result is negative, also when an equal-named item exists; the
                            // new one then goes beside it.
                            if (index < 0 && ~index <= Count)
                            {
                                Insert(~index, userPOCO);
                            }
                        }
                        else if (p.NeedUpdate(item))
                            FindAndInsertItem(p, item);
                    }
                }
            });
        }

        /// <summary>
        /// The ToList inside the lock returns a copy, so callers can enumerate it while the
        /// collection changes.
        /// </summary>
        public IEnumerable<UserPOCO> Search(Func<UserPOCO, bool> predicate)
        {
            lock (_locker)
            {
                return this.Where(predicate).ToList();
            }
        }

        /// <summary>
        /// Call this after a held item's sort key changes: the item is taken out and put back where
        /// the comparer now places it; an item not in the list is ignored.
        /// </summary>
        public void RefreshItem(UserPOCO obj)
        {
            InvokeOnMainThread(() =>
            {
                lock (_locker)
                {
                    var index = IndexOf(obj);
                    if (index == -1) return;

                    Remove(obj);
                    var ind = this.BinarySearch(obj, _comparare);

                    // If another item compares equal, the item is put back beside it.
                    if (ind < 0)
                        Insert(~ind, obj);
                }
            });
        }

        /// <summary>
        /// For each id only the first item with that id is removed, and ids that are not found are
        /// skipped.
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
        /// Routes clearing through the main thread and the lock; a caller holding the collection as
        /// its base type reaches the base Clear instead.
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

        /// <summary>
        /// Example: with an empty list, a batch of 3 rows is sorted and added here, while a batch
        /// of 1 row goes through the per-item path. The batch is enumerated again after Count(), so
        /// it must give the same rows each time.
        /// </summary>
        bool TryToInsertAll(IEnumerable<UserView> list)
        {
            if (Count == 0 && list.Count() > 1)
            {
                SortAndInsertPOCO(list.Select(x => new UserPOCO(x)).ToList());
                return true;
            }
            return false;
        }

        /// <summary>
        /// Sorts the list that is passed in, in place, before appending it.
        /// </summary>
        void SortAndInsertPOCO(List<UserPOCO> list)
        {
            list.Sort(_comparare);
            AddRange(list);
        }

        /// <summary>
        /// Called under the lock from HandleRange: the old item is dropped and a new one is built
        /// from the row, then placed by binary search because its sort key may have changed.
        /// </summary>
        void FindAndInsertItem(UserPOCO foundItem, UserView entity)
        {
            var ind = IndexOf(foundItem);
            RemoveAt(ind);
            var newItem = new UserPOCO(entity);
            var index = this.BinarySearch(newItem, _comparare);
            // As above, the new item goes beside an equal-comparing neighbour.
            if (index < 0)
                Insert(~index, newItem);
        }
    }
}
