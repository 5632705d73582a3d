using System.Collections.Generic;
using System.Linq;
using MvvmCross.Core.ViewModels;
using welbeTra.Core.Common.Extensions;
using welbeTra.Core.Common.Models;

namespace welbeTra.Core.Common.Collections
{
    /// <summary>
    /// Observable list of POCOs built from views and kept sorted by the comparer. Changes run on the
    /// main thread under _locker.
    /// </summary>
    public class RangedCollection<TPoco, TView> : MvxObservableCollection<TPoco> where TPoco : RangedCollectionPOCO<TView>, new()
    {
        private readonly object _locker = new object();
        private readonly IComparer<TPoco> _comparer;

        public RangedCollection(IComparer<TPoco> comparer)
        {
            _comparer = comparer;
        }

        public RangedCollection(IEnumerable<TView> collection, IComparer<TPoco> comparer) : this(comparer)
        {
            HandleRange(collection);
        }

        /// <summary>
        /// Merges views into the list: new items are inserted in sorted place, changed ones are
        /// refreshed and moved.
        /// </summary>
        public void HandleRange(IEnumerable<TView> list)
        {
            InvokeOnMainThread(() =>
            {
                lock (_locker)
                {
                    foreach (var view in list)
                    {
                        var item = this.FirstOrDefault(x => x.Equals(view));
                        if (item != null && !item.NeedUpdate(view))
                            continue;
                        if (item != null)
                            Remove(item);

                        item = new TPoco();
                        item.Init(view);
                        var index = this.BinarySearch(item, _comparer);
                        Insert(index < 0 ? ~index : index, item);
                    }
                }
            });
        }

        /// <summary>
        /// Ids that are not found are skipped.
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
    }
}
