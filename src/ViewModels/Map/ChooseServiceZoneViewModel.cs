/*
 * Holds a map position, zoom and address taken from an incoming LocationParameter. Prepare fills
 * the bindable properties, and SaveCommand checks them and closes with a fresh LocationParameter
 * built from them.
 */
using System;
using welbeTra.Core.Common.Models.ViewModelParameters;
using welbeTra.Core.ViewModels.Abstract;
using MvvmCross.Core.ViewModels;

namespace welbeTra.Core.ViewModels.Map
{
    public class ChooseServiceZoneViewModel : BaseViewModel
    {
        private double _locationLng;
        private double _locationLat;
        private int _zoom;
        private string _address;

        public override void Prepare(ViewModelParameter parameter)
        {
            base.Prepare(parameter);
            LocationParameter loc = parameter.Deserialize<LocationParameter>();
            // A null parameter leaves coordinates and zoom at zero, which Save then rejects.
            if (loc == null) return;
            LocationLat = loc.Lat;
            LocationLng = loc.Lon;
            Zoom = loc.Zoom;
            Address = loc.Address;
        }

        #region Properties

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
                // Built once on first access and reused.
                return _saveCommand ?? (_saveCommand = new MvxAsyncCommand(async () =>
                     {
                         // A latitude or longitude of exactly 0 is treated as no point chosen and
                         // gets the location alert before anything else is checked.
                         if (LocationLat == 0 || LocationLng == 0)
                         {
                             await AsyncAlertFromResources("ChooseLocationErrorText");
                             return;
                         }
                        // A zoom of 0 gets its own alert; any non-zero zoom, even a negative one,
                        // passes.
                        if (Zoom == 0)
                        {
                            await AsyncAlertFromResources("ChooseZoom");
                            return;
                        }
                         // On success the screen closes with LocationLat as Lat, LocationLng as
                         // Lon, plus zoom and address.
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
