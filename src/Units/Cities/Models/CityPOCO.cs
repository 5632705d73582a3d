using MvvmCross.Core.ViewModels;
using welbeTra.Core.Units.Cities.Entities;

namespace welbeTra.Core.Units.Cities.Models
{
    /// <summary>
    /// Bindable city for screens; every setter raises a change notification through SetProperty.
    /// </summary>
    public class CityPOCO : MvxNotifyPropertyChanged
    {
        private string _id;
        private string _nameUa;
        private string _regionId;
        private double _lat;
        private double _lon;
        private int _zoom;

        public CityPOCO(CityEntity city)
        {
            UpdateCurrentCity(city);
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

        public string RegionId
        {
            get => _regionId;
            set => SetProperty(ref _regionId, value);
        }

        public double Lat
        {
            get => _lat;
            set => SetProperty(ref _lat, value);
        }

        public double Lon
        {
            get => _lon;
            set => SetProperty(ref _lon, value);
        }

        public int Zoom
        {
            get => _zoom;
            set => SetProperty(ref _zoom, value);
        }

        /// <summary>
        /// Matches by id only; other fields are compared by NeedUpdate. Throws if city is null.
        /// </summary>
        public bool Equals(CityEntity city)
        {
            return Id == city.Id;
        }

        /// <summary>
        /// True when any shown field differs, including the region the city belongs to.
        /// </summary>
        public bool NeedUpdate(CityEntity city)
        {
            return NameUa != city.NameUa
                   || RegionId != city.RegionId
                   || Lat != city.Lat
                   || Lon != city.Lon
                   || Zoom != city.Zoom;
        }

        public void UpdateCurrentCity(CityEntity city)
        {
            Id = city.Id;
            NameUa = city.NameUa;
            RegionId = city.RegionId;
            Lat = city.Lat;
            Lon = city.Lon;
            Zoom = city.Zoom;
        }
    }
}
