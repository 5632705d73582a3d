/*
 * Builds Google Geocoding API request URLs from a place id, an address or coordinates, then
 * fetches each through IRestClientService as a GeocodeRoot and returns its Results list. The
 * place-id lookup wraps a failure in a failed TryResult, while the address and location lookups
 * return null when the request does not succeed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using welbeTra.Core.Common.Models;
using welbeTra.Core.Common.Network.Rest.Abstractions;
using welbeTra.Core.Units.GoogleServices.Abstractions;
using welbeTra.Core.Units.GoogleServices.Models.Geocode;
using Newtonsoft.Json;
using welbeTra.Core.Settings;

namespace welbeTra.Core.Units.GoogleServices.Implementations
{
	class GoogleGeocodeService : IGoogleGeocodeService
	{
		readonly IRestClientService _restClientService;

		string GeocodeUrl =
			SettingUriData.GoogleMapsUri + "maps/api/geocode/json?place_id={0}&language=ua&key=YOUR_GOOGLE_API_KEY";

		/// <summary>
		/// The address is always prefixed with a fixed country name, then city, street and house
		/// number in that order; the key fills slot {3}.
		/// </summary>
		string GeocodeAddressUrl =
			SettingUriData.GoogleMapsUri + "maps/api/geocode/json?address=Украина,+{0},+{1},+{2}" + "&key={3}";

		string GeocodeByLocationUrl = SettingUriData.GoogleMapsUri + "maps/api/geocode/json?language=ru" + "&latlng={0},{1}&key={2}";

		public GoogleGeocodeService(IRestClientService restClientService)
		{
			_restClientService = restClientService;
		}

		public async Task<TryResult<List<Results>>> GetGeocodeByPlaceId(string placeId)
		{
			var path = string.Format(GeocodeUrl, placeId);
			var result = await _restClientService.GetAsync<GeocodeRoot>(path);

			return result.OperationSucceeded
				? TryResult.Create(true, result.Result.Results) : TryResult.Unsucceed<List<Results>>();
		}

		public async Task<List<Results>> GeocodeByAddress(string city,
			string street,
			string houseNumber,
			string apiKey = "YOUR_GOOGLE_API_KEY")
		{
			var path = string.Format(GeocodeAddressUrl, city, street, houseNumber, apiKey);
			var result = await _restClientService.GetAsync<GeocodeRoot>(path);

			return result.OperationSucceeded ? result.Result.Results : null;
		}

		public async Task<List<Results>> GeocodeByLocation(double latitude,
			double longitude,
			string apiKey = "YOUR_GOOGLE_API_KEY")
		{
			// Invariant culture keeps the decimal point, so 50.45 and 30.52 give
			// latlng=50.45,30.52; a comma-decimal culture would give 50,45,30,52 and break the
			// pair.
			var path = string.Format(CultureInfo.InvariantCulture, GeocodeByLocationUrl, latitude, longitude, apiKey);
			var result = await _restClientService.GetAsync<GeocodeRoot>(path);

			return result.OperationSucceeded ? result.Result.Results : null;
		}
	}
}
