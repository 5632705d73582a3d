/*
 * Turns typed text into a chosen address and coordinates. Text of five or more characters goes,
 * prefixed with a fixed country name, to the autocomplete service. Its predictions fill the
 * suggestion list, and the first one, or any the user selects, is geocoded by place id into
 * TempLocation. SaveCommand returns a copy of TempLocation. A query check and a shared version
 * counter stop late replies from overwriting newer state.
 */
using System;
using System.Linq;
using welbeTra.Core.Common.Models;
using welbeTra.Core.Common.Models.ViewModelParameters;
using welbeTra.Core.Units.GoogleServices.Abstractions;
using welbeTra.Core.Units.GoogleServices.Models;
using welbeTra.Core.Units.GoogleServices.Models.Geocode;
using welbeTra.Core.ViewModels.Abstract;
using MvvmCross.Core.ViewModels;

namespace welbeTra.Core.ViewModels.Map
{
    public class ChooseAddressViewModel : BaseViewModel
    {
        private readonly IGoogleAddressAutoCompleteService _addressAutoCompleteService;
        private readonly IGoogleGeocodeService _googleGeocodeService;
        private string _regionName;
        private string _cityName;

        public ChooseAddressViewModel(IGoogleAddressAutoCompleteService addressAutoCompleteService,
            IGoogleGeocodeService googleGeocodeService)
        {
            _addressAutoCompleteService = addressAutoCompleteService;
            _googleGeocodeService = googleGeocodeService;
        }

        /// <summary>
        /// Keeps region and city from an optional CalloutAddressParameter; a null result leaves
        /// both null.
        /// </summary>
        public override void Prepare(ViewModelParameter parameter)
        {
            base.Prepare(parameter);
            var locationParameter = parameter.Deserialize<CalloutAddressParameter>();
            _regionName = locationParameter?.RegionName;
            _cityName = locationParameter?.CityName;
        }

        /// <summary>
        /// Location resolved by the latest geocode lookup; null means nothing usable is chosen yet.
        /// </summary>
        private LocationParameter _tempLocation;

        public LocationParameter TempLocation
        {
            get => _tempLocation;
            set => SetProperty(ref _tempLocation, value);
        }

        private string _autocompleteText;
        public string AutocompleteText
        {
            get => _autocompleteText;
            set {
                // Clearing the text drops the resolved location, so Save warns instead of
                // returning a stale point, and a lookup still running may not set it again.
                if (string.IsNullOrEmpty(value))
                {
                    TempLocation = null;
                    _tempPointVersion++;
                }
                // When the new text equals the selected prediction's string form, the stored text
                // and suggestions stay as they are and no lookup starts; an empty value has still
                // cleared the location above.
                if (SelectedAutocompletePrediction != null && value == SelectedAutocompletePrediction.ToString()) return;
                SetProperty(ref _autocompleteText, value);
                InitAutocompleteSource();
            }
        }

        private MvxObservableCollection<Predictions> _autocompleteItemsSource;

        public MvxObservableCollection<Predictions> AutocompleteItemsSource
        {
            get => _autocompleteItemsSource;
            set => SetProperty(ref _autocompleteItemsSource, value);
        }

        /// <summary>
        /// Runs fire-and-forget from the text setter; a failed reply leaves the previous suggestion
        /// list in place.
        /// </summary>
        private async void InitAutocompleteSource()
        {
            // Lookups start only from five characters, so "Kyiv" (4) sends no request, nor does a
            // null text.
            if (AutocompleteText?.Length >= 5)
            {
                var countryName = "Украина";
                var query = AutocompleteText;
                var result = await _addressAutoCompleteService.GetAddresses($"{countryName} {query}");
                // A reply for text that has since changed is dropped.
                if (query != AutocompleteText) return;
                if (result.OperationSucceeded)
                {
                    AutocompleteItemsSource = new MvxObservableCollection<Predictions>(result.Result);
                    // Geocoding the first prediction lets Save succeed even when the user never
                    // picks one from the list.
                    InitTempPoint(result.Result.FirstOrDefault());
                }
            }
        }

        /// <summary>
        /// Raised by every geocode start and by clearing the text; each lookup keeps the number it
        /// started with. Example: lookup A takes 1, lookup B takes 2, and A's reply sees 1 != 2 and
        /// is ignored.
        /// </summary>
        private int _tempPointVersion;

        private async void InitTempPoint(Predictions point)
        {
            if (point == null) return;
            var version = ++_tempPointVersion;
            var result = await _googleGeocodeService.GetGeocodeByPlaceId(point.PlaceId);
            // Only the most recently started lookup may set the location.
            if (version != _tempPointVersion) return;
            if (!result.OperationSucceeded) return;
            Results geocode = result.Result.FirstOrDefault();
            if (geocode == null) return;
            TempLocation = new LocationParameter()
            {
                Address = point.Description,
                Lat = geocode.Geometry.Location.Latitude,
                Lon = geocode.Geometry.Location.Longtitude
            };
        }

        private Predictions _selectedAutocompletePrediction;

        public Predictions SelectedAutocompletePrediction
        {
            get => _selectedAutocompletePrediction;
            set
            {
                // A null selection is ignored while the current selection still matches the text,
                // so the choice is kept. A non-null value is geocoded; null reaches InitTempPoint
                // and returns there.
                if (SelectedAutocompletePrediction != null &&
                    value == null && SelectedAutocompletePrediction.ToString() == AutocompleteText) return;
                SetProperty(ref _selectedAutocompletePrediction, value);
                InitTempPoint(value);
            }
        }

        private MvxAsyncCommand _saveCommand;
        public IMvxAsyncCommand SaveCommand
        {
            // Created once on first access. Without a location it shows the resource alert and
            // stays open; otherwise it closes with a new object holding latitude, longitude and
            // address.
            get { return _saveCommand ?? (_saveCommand = new MvxAsyncCommand(async () =>
                {
                    if (TempLocation == null)
                    {
                        await AsyncAlertFromResources("ChooseLocationErrorText");
                        return;
                    }
                    await NavigationService.Close(this, new ViewModelResult(new LocationParameter()
                        {
                            Lat = TempLocation.Lat,
                            Lon = TempLocation.Lon,
                            Address = TempLocation.Address
                }));
                }) ); }
        }
    }
}
