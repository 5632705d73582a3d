using MvvmCross.Core.ViewModels;
using welbeTra.Core.Units.Cities.Collections;
using welbeTra.Core.Units.Cities.Comparers;
using welbeTra.Core.Units.Regions.Entities;

namespace welbeTra.Core.Units.Regions.Models
{
    /// <summary>
    /// Bindable region for screens, with the region's own sorted list of cities.
    /// </summary>
    public class RegionPOCO : MvxNotifyPropertyChanged
    {
        private string _id;
        private string _nameUa;
        private CityCollection _cities = new CityCollection(CityComparer.Instance);

        public RegionPOCO(RegionEntity region)
        {
            UpdateCurrentRegion(region);
        }

        public string Id
        {
            get => _id;
            set => SetProperty(ref _id, value);
        }

        public string NameUa
        {
            get => _nameUa;
            set => SetProperty(ref _nameUa, value);
        }

        /// <summary>
        /// Starts empty and is never null, so city updates can be merged into it directly.
        /// </summary>
        public CityCollection Cities
        {
            get => _cities;
            set => SetProperty(ref _cities, value);
        }

        /// <summary>
        /// Matches by id only; other fields are compared by NeedUpdate. Throws if region is null.
        /// </summary>
        public bool Equals(RegionEntity region)
        {
            return Id == region.Id;
        }

        public bool NeedUpdate(RegionEntity region)
        {
            return NameUa != region.NameUa;
        }

        /// <summary>
        /// Leaves Cities as they are: a region record does not carry its cities.
        /// </summary>
        public void UpdateCurrentRegion(RegionEntity region)
        {
            Id = region.Id;
            NameUa = region.NameUa;
        }
    }
}
