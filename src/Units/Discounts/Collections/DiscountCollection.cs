using MvvmCross.Core.ViewModels;
using System.Collections.Generic;
using System.Linq;
using welbeTra.Core.Common.Extensions;
using welbeTra.Core.Units.Discounts.DbViews;
using welbeTra.Core.Units.Discounts.Models;

namespace welbeTra.Core.Units.Discounts.Collections
{
    /// <summary>
    /// Discount list kept sorted by the given comparer; changes run on the main thread under one lock.
    /// </summary>
    public class DiscountCollection : MvxObservableCollection<DiscountPOCO>
    {
        readonly object _locker = new object();
        private readonly IComparer<DiscountPOCO> _comparare;

        public DiscountCollection(IEnumerable<DiscountView> collection, IComparer<DiscountPOCO> comparable)
        {
            _comparare = comparable;
            HandleRange(collection);
        }

        /// <summary>
        /// Merges rows into the list: new ones are inserted in sort order, changed ones moved to their
        /// new place.
        /// </summary>
        public void HandleRange(IEnumerable<DiscountView> list)
        {
            InvokeOnMainThread(() =>
            {
                lock (_locker)
                {
                    if (TryToInsertAll(list))
                        return;

                    foreach (var item in list)
                    {
                        var p = this.FirstOrDefault(x => x.Equals(item));

                        if (p == null)
                        {
                            var poco = new DiscountPOCO(item);
                            var index = this.BinarySearch(poco, _comparare);
                            // A row whose sort key is already present is not added.
                            if (index < 0 && ~index <= Count)
                                Insert(~index, poco);
                        }
                        else if (p.NeedUpdate(item))
                            FindAndInsertItem(p, item);
                    }
                }
            });
        }

        /// <summary>
        /// Unknown ids are ignored.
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
        /// On an empty list with more than one row, one sort and bulk add replaces per item insertion.
        /// </summary>
        bool TryToInsertAll(IEnumerable<DiscountView> list)
        {
            if (Count == 0 && list.Count() > 1)
            {
                SortAndInsertPOCO(list.Select(x => new DiscountPOCO(x)).ToList());
                return true;
            }

            return false;
        }

        /// <summary>
        /// Appends in sorted order; correct only when the list was empty beforehand.
        /// </summary>
        void SortAndInsertPOCO(List<DiscountPOCO> list)
        {
            list.Sort(_comparare);
            AddRange(list);
        }

        /// <summary>
        /// Replaces the old item with a fresh one from the row, placed by its new sort key.
        /// </summary>
        void FindAndInsertItem(DiscountPOCO foundItem, DiscountView view)
        {
            RemoveAt(IndexOf(foundItem));

            var poco = new DiscountPOCO(view);
            var newIndex = this.BinarySearch(poco, _comparare);
            if (newIndex < 0)
                Insert(~newIndex, poco);
        }
    }
}
