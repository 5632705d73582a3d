using MvvmCross.Core.ViewModels;

using welbeTra.Core.Common.Extensions;
using welbeTra.Core.Units.Cities.Collections;
using welbeTra.Core.Units.Cities.Comparers;
using welbeTra.Core.Units.Regions.Entities;
using welbeTra.Core.Units.Regions.Models;

using System.Collections.Generic;
using System.Linq;

namespace welbeTra.Core.Units.Regions.Collections
{
    /// <summary>
    /// Observable region list kept sorted by the comparer. Changes run on the main thread under
    /// _locker.
    /// </summary>
    public class RegionCollection : MvxObservableCollection<RegionPOCO>
    {
        #region Private Properties

        private readonly object _locker = new object();
        private readonly IComparer<RegionPOCO> _comparare;

        #endregion


        #region Constructor

        public RegionCollection(IEnumerable<RegionEntity> collection, IComparer<RegionPOCO> comparable)
            : this(collection, comparable, null)
        {
        }

        /// <summary>
        /// Each region takes the cities whose RegionId is its id; a null cities list leaves every
        /// region with no cities.
        /// </summary>
        public RegionCollection(IEnumerable<RegionEntity> collection, IComparer<RegionPOCO> comparable,
            CityCollection cities)
        {
            _comparare = comparable;
            HandleRange(collection, cities);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Merges entities into the list: new regions are inserted in sorted place, and renamed
        /// ones are moved. Their cities are kept.
        /// </summary>
        public void HandleRange(IEnumerable<RegionEntity> list)
        {
            HandleRange(list, null);
        }

        /// <summary>
        /// As HandleRange, and each region in the list also gets its cities out of the given
        /// collection.
        /// </summary>
        public void HandleRange(IEnumerable<RegionEntity> list, CityCollection cities)
        {
            InvokeOnMainThread(() =>
            {
                lock(_locker)
                {
                    foreach(var region in list)
                    {
                        var r = this.FirstOrDefault(x => x.Equals(region));
                        if(r == null)
                        {
                            r = new RegionPOCO(region);
                            InsertSorted(r);
                        }
                        else if(r.NeedUpdate(region))
                        {
                            Remove(r);
                            r.UpdateCurrentRegion(region);
                            InsertSorted(r);
                        }

                        if(cities != null)
                            r.Cities = new CityCollection(cities.Where(x => x.RegionId == r.Id), CityComparer.Instance);
                    }
                }
            });
        }

        /// <summary>
        /// Ids that are not found are skipped. Duplicate ids are harmless.
        /// </summary>
        public void Remove(IEnumerable<string> ids)
        {
            InvokeOnMainThread(() =>
            {
                lock(_locker)
                {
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

        /// <summary>
        /// Two regions may share a name, so an equal sort key still inserts.
        /// </summary>
        private void InsertSorted(RegionPOCO region)
        {
            var index = this.BinarySearch(region, _comparare);
            Insert(index < 0 ? ~index : index, region);
        }

        #endregion
    }
}
