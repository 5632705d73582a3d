using System.Collections.Generic;
using System.Linq;
using MvvmCross.Core.ViewModels;
using welbeTra.Core.Common.Extensions;

namespace welbeTra.Core.Common.Collections
{
    /// <summary>
    /// A list of POCOs made from view rows, kept sorted by the comparer; changes run on the main thread
    /// under one lock. Each unit's collection says how a POCO is made from its row and matched to it.
    /// </summary>
    public abstract class SortedCollection<TPoco, TView> : MvxObservableCollection<TPoco>
    {
        private readonly object _locker = new object();
        private readonly IComparer<TPoco> _comparare;

        protected SortedCollection(IComparer<TPoco> comparable)
        {
            _comparare = comparable;
        }

        protected abstract TPoco Create(TView view);

        protected abstract bool Matches(TPoco poco, TView view);

        protected abstract bool NeedUpdate(TPoco poco, TView view);

        protected abstract string IdOf(TPoco poco);

        /// <summary>
        /// Merges rows into the list: new ones are inserted in sort order, changed ones moved to their
        /// new place.
        /// </summary>
        public void HandleRange(IEnumerable<TView> list)
        {
            InvokeOnMainThread(() =>
            {
                lock (_locker)
                {
                    // On an empty list with more than one row, one sort and bulk add replaces per item
                    // insertion.
                    if (Count == 0 && list.Count() > 1)
                    {
                        SortAndInsertPOCO(list.Select(Create).ToList());
                        return;
                    }

                    foreach (var item in list)
                    {
                        var p = this.FirstOrDefault(x => Matches(x, item));

                        if (p == null)
                        {
                            var poco = Create(item);
                            var index = this.BinarySearch(poco, _comparare);
                            // A row whose sort key is already present goes beside it.
                            if (index < 0 && ~index <= Count)
                                Insert(~index, poco);
                        }
                        else if (NeedUpdate(p, item))
                        {
                            // The old item is replaced with a fresh one, placed by its new sort key.
                            RemoveAt(IndexOf(p));
                            InsertItem(Create(item));
                        }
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
                        var item = this.FirstOrDefault(x => IdOf(x) == id);
                        if (item != null)
                            Remove(item);
                    }
                }
            });
        }

        /// <summary>
        /// Hides the base Clear so clearing also runs on the main thread under the lock.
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
        /// Inserts in sort order without locking or switching thread; an item comparing equal to an
        /// existing one goes beside it.
        /// </summary>
        public void InsertItem(TPoco item)
        {
            var newIndex = this.BinarySearch(item, _comparare);
            if (newIndex < 0)
                Insert(~newIndex, item);
        }

        /// <summary>
        /// Appends in sorted order; correct only when the list was empty beforehand.
        /// </summary>
        protected void SortAndInsertPOCO(List<TPoco> list)
        {
            list.Sort(_comparare);
            AddRange(list);
        }
    }
}
