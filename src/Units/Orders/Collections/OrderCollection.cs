/*
 * Keeps OrderPOCO items sorted by an injected comparer inside an MvvmCross observable collection.
 * Each mutation runs inside InvokeOnMainThread and under _locker. HandleRange merges OrderView
 * lists in one of two ways. If the collection is empty and gets more than one view, it sorts the
 * whole batch and appends it. Otherwise it matches each view by Equals, binary-inserts new ones,
 * and rebuilds and reinserts stale ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using welbeTra.Core.Common.Extensions;
using welbeTra.Core.Units.Orders.DbViews;
using welbeTra.Core.Units.Orders.Models;
using MvvmCross.Core.ViewModels;

namespace welbeTra.Core.Units.Orders.Collections
{
    public class OrderCollection : MvxObservableCollection<OrderPOCO>
    {
        /// <summary>
        /// BinarySearch with this comparer assumes the list is already sorted by it, which every
        /// insert path below maintains.
        /// </summary>
        private readonly IComparer<OrderPOCO> _comparer;

        /// <summary>
        /// Passes an empty view list, so HandleRange adds nothing.
        /// </summary>
        public OrderCollection(IComparer<OrderPOCO> comparable)
            : this(new List<OrderView>(), comparable)
        {
            
        }
        
        /// <summary>
        /// Field initializers run before constructor bodies, so the lock exists when a constructor
        /// calls HandleRange.
        /// </summary>
        private readonly object _locker = new object();

        public OrderCollection(IEnumerable<OrderPOCO> collection, IComparer<OrderPOCO> comparable)
        {
            _comparer = comparable;

            // ToList gives SortAndInsertPOCO its own list to sort in place.
            SortAndInsertPOCO(collection.ToList());
        }

        public OrderCollection(IEnumerable<OrderView> collection, IComparer<OrderPOCO> comparable)
        {
            _comparer = comparable;

            HandleRange(collection);
        }
        
        public void HandleRange(IEnumerable<OrderView> list)
        {
            InvokeOnMainThread(() =>
            {
                lock (_locker)
                {
                    if (TryToInsertAll(list))
                        return;

                    foreach (var item in list)
                    {
                        // Linear scan over the collection for every incoming view.
                        var p = this.FirstOrDefault(x => x.Equals(item));

                        if (p == null)
                        {
                            var t = new OrderPOCO(item);
                            // The result is the bitwise complement of the insertion point; an equal
                            // item gives the complement of its own position, so the new one goes
                            // beside it.
                            var index = this.BinarySearch(t, _comparer);
                            // A non-negative result leaves the view uninserted.
                            if (index < 0)
                            {
                                if (~index > Count) continue;
                                Insert(~index, t);
                            }

                            continue;
                        }

                        // Stale items are replaced by a new POCO, not mutated, so that they land
                        // at the position their new values sort to.
                        if(p.NeedUpdate(item))
                            FindAndInsertItem(p, item);
                    }
                }
            });
        }

        public IEnumerable<OrderPOCO> Search(Func<OrderPOCO, bool> predicate)
        {
            lock (_locker)
            {
                // The snapshot is taken under the lock, so callers can enumerate it afterwards.
                // This method does not switch to the main thread.
                return this.Where(predicate).ToList();
            }
        }

        public void RefreshItem(OrderPOCO obj)
        {
            InvokeOnMainThread(() =>
            {
                lock (_locker)
                {
                    var index = IndexOf(obj);

                    if (index == -1)
                        return;

                    // The item is removed first so the search runs on a still-sorted list without
                    // it, even if its sort key has changed.
                    Remove(obj);

                    var idx = this.BinarySearch(obj, _comparer);

                    // If the search returns a non-negative index, the object is not put back.
                    if (idx < 0)
                        Insert(~idx, obj);
                }
            });
        }

        /// <summary>
        /// Ids with no matching item are ignored. A repeated id finds nothing the second time.
        /// </summary>
        public void Remove(IEnumerable<string> ids)
        {
            InvokeOnMainThread(() =>
            {
                lock (_locker)
                {
                    foreach (var id in ids)
                    {
                        var removableOrder = this.FirstOrDefault(x => x.Id == id);

                        if (removableOrder != null)
                            Remove(removableOrder);
                    }
                }
            });
        }

        /// <summary>
        /// This hides Collection&lt;T&gt;.Clear, so only calls made through an OrderCollection
        /// reference go through the main thread and the lock.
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
        
        private bool TryToInsertAll(IEnumerable<OrderView> list)
        {
            // For example, an empty collection given three views takes the bulk path, while a
            // single view falls through to the per-item path.
            if (Count == 0 && list.Count() > 1)
            {
                SortAndInsertPOCO(list.Select(x => new OrderPOCO(x)).ToList());

                return true;
            }

            return false;
        }

        private void SortAndInsertPOCO(List<OrderPOCO> list)
        {
            list.Sort(_comparer);

            // Appends in sorted order, raising one change notification per item.
            list.ForEach(Add);
        }

        private void FindAndInsertItem(OrderPOCO foundItem, OrderView entity)
        {
            // foundItem was just found in this collection under the same lock, so the index is
            // valid.
            var index = IndexOf(foundItem);

            RemoveAt(index);

            var t = new OrderPOCO(entity);
            var i = this.BinarySearch(t, _comparer);

            if (i < 0)
                Insert(~i, t);
        }
    }
}
