/*
 * City list for screens that stays in comparer order as the server's city entities arrive. An
 * empty collection given several entities sorts them once and adds them in bulk; otherwise each
 * entity is matched by id and either inserted by binary search or replaced when a shown field
 * changed. Both merging and removal are posted to the main thread and run under one lock.
 */
using MvvmCross.Core.ViewModels;

using welbeTra.Core.Common.Extensions;
using welbeTra.Core.Units.Cities.Entities;
using welbeTra.Core.Units.Cities.Models;

using System.Collections.Generic;
using System.Linq;

namespace welbeTra.Core.Units.Cities.Collections
{
    /// <summary>
    /// Observable city list kept sorted by the comparer. Changes run on the main thread under
    /// _locker.
    /// </summary>
    public class CityCollection : MvxObservableCollection<CityPOCO>
    {
        #region Private Properties

        private readonly object _locker = new object();
        /// <summary>
        /// The same comparer sorts bulk adds and drives the binary search, so the list must stay
        /// sorted by it.
        /// </summary>
        private readonly IComparer<CityPOCO> _comparare;

        #endregion


        #region Constructor

        public CityCollection(IComparer<CityPOCO> comparable)
            : this(new List<CityEntity>(), comparable)
        {

        }

        public CityCollection(IEnumerable<CityPOCO> collection, IComparer<CityPOCO> comparable)
        {
            _comparare = comparable;
            SortAndInsertPOCO(collection.ToList());
        }

        public CityCollection(IEnumerable<CityEntity> collection, IComparer<CityPOCO> comparable)
        {
            _comparare = comparable;
            HandleRange(collection);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Merges entities into the list: new cities are inserted in sorted place, and changed
        /// ones are moved. Two cities may share a name, so an equal sort key still inserts.
        /// </summary>
        public void HandleRange(IEnumerable<CityEntity> list)
        {
            InvokeOnMainThread(() =>
            {
                lock(_locker)
                {
                    // A single entity, or any entity added to a non-empty list, takes the per-item
                    // path below.
                    if(TryToInsertAll(list)) return;

                    foreach(var city in list)
                    {
                        var c = this.FirstOrDefault(x => x.Equals(city));
                        if(c == null)
                            InsertSorted(new CityPOCO(city));
                        else if(c.NeedUpdate(city))
                        {
                            // Removing and reinserting rather than updating in place lets a
                            // changed name or other sort field move the city to its new place.
                            Remove(c);
                            InsertSorted(new CityPOCO(city));
                        }
                    }
                }
            });
        }

        public void Remove(IEnumerable<string> ids)
        {
            InvokeOnMainThread(() =>
            {
                lock(_locker)
                {
                    // Ids not in the list are skipped.
                    foreach(var id in ids)
                    {
                        var obj = this.FirstOrDefault(x => x.Id == id);
                        if(obj != null)
                            Remove(obj);
                    }
                }
            });
        }

        #endregion

        #region Private Methods

        private bool TryToInsertAll(IEnumerable<CityEntity> list)
        {
            if(this.Count == 0 && list.Count() > 1)
            {
                SortAndInsertPOCO(list.Select(x => new CityPOCO(x)).ToList());
                return true;
            }

            return false;
        }

        private void SortAndInsertPOCO(List<CityPOCO> list)
        {
            list.Sort(_comparare);
            AddRange(list);
        }

        private void InsertSorted(CityPOCO city)
        {
            var index = this.BinarySearch(city, _comparare);
            // A negative result is read as the complement of the insertion point: for A, C, E,
            // inserting D gives ~2 and lands at index 2. An equal key inserts before the matching
            // item.
            Insert(index < 0 ? ~index : index, city);
        }

        #endregion
    }
}
