using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using welbeTra.Core.Common.Models;
using welbeTra.Core.Common.Network.Rest.Abstractions;
using welbeTra.Core.Resources;
using welbeTra.Core.Units.GoogleServices.Abstractions;
using welbeTra.Core.Units.GoogleServices.Models;
using welbeTra.Core.Settings;

namespace welbeTra.Core.Units.GoogleServices.Implementations
{
    /// <summary>
    /// Service que funciona como cliente de Google Autocomplete API
    /// </summary>
    class GoogleAddressAutoCompleteService : IGoogleAddressAutoCompleteService
    {
        private readonly IRestClientService _restClientService;


        /// <summary>
        /// Placeholders: {0} is the URL-encoded user input and {1} is the culture; order must match
        /// the string.Format call.
        /// </summary>
        private string AddressAutoCompleteRequesUrl = SettingUriData.GoogleMapsUri + "maps/api/place/autocomplete/json?input={0}&language={1}&key=YOUR_GOOGLE_API_KEY";
        /// <summary>
        /// Placeholders come in a different order here: {0} language, {1} types, {2}
        /// already-encoded input.
        /// </summary>
        private string GooglePredictionsUrl = SettingUriData.GoogleMapsUri + "maps/api/place/autocomplete/json?key=YOUR_GOOGLE_API_KEY&language={0}&types={1}&input={2}";

        /// <summary>
        /// Constructor de GoogleAddressAutoCompleteService
        /// </summary>
        /// <param name="restClientService">Cliente de servicio REST</param>
        public GoogleAddressAutoCompleteService(IRestClientService restClientService)
        {
            _restClientService = restClientService;
        } 

      
        /// <summary>
        /// Wraps a failed HTTP call as an unsucceeded result instead of throwing.
        /// </summary>
        private async Task<TryResult<GooglePredictionsRoot>> GetGooglePredictions(string userInput)
        {
            // The culture object is formatted with its ToString, so the language parameter gets
            // the culture name.
            var url = string.Format(AddressAutoCompleteRequesUrl, string.Format("{0}", WebUtility.UrlEncode(userInput)), Translator.CultureInfo);
            TryHttpResult<GooglePredictionsRoot> googlePredictions = await _restClientService.GetAsync<GooglePredictionsRoot>(url);

            if (!googlePredictions.OperationSucceeded)
                return TryResult.Unsucceed<GooglePredictionsRoot>();

            return TryResult.Create(true, googlePredictions.Result);
        }

        /// <summary>
        /// Obtiene todas las direcciones que coincidan con la busqueda
        /// </summary>
        /// <param name="userInput">Texto a buscar</param>
        /// <returns>Direcciones obtenidas</returns>
        public async Task<TryResult<List<Predictions>>> GetAddresses(string userInput)
        {
            var googlePredictions = await GetGooglePredictions(userInput);

            if (!googlePredictions.OperationSucceeded)
                return TryResult.Unsucceed<List<Predictions>>();

            // Predictions may be null if the response body carried none; callers get it as is.
            return TryResult.Create(true, googlePredictions.Result.Predictions);
        }


    
        /// <summary>
        /// Obtiene las predicciones de Direccion desde GoogleAPIs
        /// </summary>
        /// <param name="language">Idioma de los resultados</param>
        /// <param name="types">Tipo de datos que requiere</param>
        /// <param name="input">Texto de usuario a buscar</param>
        /// <returns>Todas las predicciones</returns>
        private async Task<GooglePredictionsRoot> GetGooglePredictions(string language, string types, string input)
        {
            // The input is inserted without encoding here, so callers must pass it already
            // URL-encoded.
            var url = string.Format(GooglePredictionsUrl, language, types, input);
            var googlePredictions = await _restClientService.GetAsync<GooglePredictionsRoot>(url);

            // On failure an empty root is returned, so callers cannot tell a failed call from a
            // response with no matches.
            if (!googlePredictions.OperationSucceeded)
                return new GooglePredictionsRoot();

            return googlePredictions.Result;
        }
      
        #region IGoogleAddressAutoCompleteService Members

        /// <summary>
        /// Obtiene las ciudades que coinciden con la busqueda
        /// </summary>
        /// <param name="input">Texto a buscar</param>
        /// <returns>Ciudades obtenidas</returns>
        public async Task<List<string>> GetCities(string input)
        {
            var googlePredictionsRoot = await GetGooglePredictions(Translator.CultureInfo.Name,"(cities)",WebUtility.UrlEncode(input));

          var predictions = googlePredictionsRoot.Predictions;
          // Keeps only the first term of each prediction, the city name itself; a prediction with
          // no terms would throw here.
          var result = predictions.Select(x => x.Terms.ElementAt(0).Value).ToList();

          return result;
        }
      
        /// <summary>
        /// Obtiene las calles que coinciden con la busqueda
        /// </summary>
        /// <param name="input">Texto a buscar</param>
        /// <returns>Calles obtenidas</returns>
        public async Task<List<string>> GetStreets(string input)
        {
            // An empty types value asks for every kind of place, narrowed below by term count.
            var googlePredictionsRoot = await GetGooglePredictions(Translator.CultureInfo.Name, "", WebUtility.UrlEncode(input));

            var predictions = googlePredictionsRoot.Predictions;
            // Only predictions with exactly four terms are kept; the first term of those is
            // returned as the street.
            var predictionsWithDirectionNumber = predictions.Where(x => x.Terms.Count() == 4);
            var result = predictionsWithDirectionNumber.Select(x => x.Terms.ElementAt(0).Value).ToList();

            return result;
        } 
        #endregion
    }
}
