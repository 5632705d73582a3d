/*
 * Lets the user confirm a map point and zoom level. Prepare copies an incoming LocationParameter
 * into bindable properties, and SaveCommand validates them and closes the screen with a new
 * LocationParameter carrying latitude, longitude, zoom and address.
 */
using System;
using welbeTra.Core.Common.Models.ViewModelParameters;
using welbeTra.Core.Units.GoogleServices.Abstractions;
using welbeTra.Core.Units.GoogleServices.Models;
using welbeTra.Core.ViewModels.Abstract;
using MvvmCross.Core.ViewModels;

namespace welbeTra.Core.ViewModels.Map
{
    public class ChoosePointViewModel : BaseViewModel
    {
        private bool _chooseZoom;
        private double _locationLng;
        private double _locationLat;
        private int _zoom;
        private string _address;

        public override void Prepare(ViewModelParameter parameter)
        {
            base.Prepare(parameter);
            LocationParameter loc = parameter.Deserialize<LocationParameter>();
            // With no parameter, all values keep their defaults of zero and null, so Save refuses
            // until the point and zoom are set.
            if (loc == null) return;
            LocationLat = loc.Lat;
            LocationLng = loc.Lon;
            Zoom = loc.Zoom;
            Address = loc.Address;
            ChooseZoom = loc.ChooseZoom;
        }

        #region Properties
        /// <summary>
        /// Copied from the parameter and exposed for binding; it is not returned with the result.
        /// </summary>
        public bool ChooseZoom
        {
            get => _chooseZoom;
            set => SetProperty(ref _chooseZoom, value);
        }

        public double LocationLng
        {
            get => _locationLng;
            set => SetProperty(ref _locationLng, value);
        }

        public double LocationLat
        {
            get => _locationLat;
            set => SetProperty(ref _locationLat, value);
        }

        public int Zoom
        {
            get => _zoom;
            set => SetProperty(ref _zoom, value);
        }

        public string Address
        {
            get => _address;
            set => SetProperty(ref _address, value);
        }

        #endregion

        private MvxAsyncCommand _saveCommand;
        public IMvxAsyncCommand SaveCommand
        {
            get
            {
                return _saveCommand ?? (_saveCommand = new MvxAsyncCommand(async () =>
                     {
                         // Zero counts as unset, so a point with latitude or longitude exactly 0
                         // is rejected with the location alert.
                         if (LocationLat == 0 || LocationLng == 0)
                         {
                             await AsyncAlertFromResources("ChooseLocationErrorText");
                             return;
                         }
                        // Zoom is checked only after the point passes, so the user sees one alert
                        // at a time, starting with the location.
                        if (Zoom == 0)
                        {
                            await AsyncAlertFromResources("ChooseZoom");
                            return;
                        }
                         // The result is a new object built from the current property values.
                         await NavigationService.Close(this, new ViewModelResult(new LocationParameter()
                         {
                             Lat = LocationLat,
                             Lon = LocationLng,
                             Zoom = Zoom,
                             Address = Address
                         }));
                     }));
            }
        }
    }
}
