using welbeTra.Core.Common.Models;
using welbeTra.Core.Units.GoogleServices.Models.Geocode;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace welbeTra.Core.Units.GoogleServices.Abstractions
{
    /// <summary>
    /// Обертка для запросов Google geocode
    /// </summary>
    public interface IGoogleGeocodeService
    {
        /// <summary>
        /// Получение адреса по place_id
        /// </summary>
        /// <param name="placeId">Закодированный адрес</param>
        Task<TryResult<List<Results>>> GetGeocodeByPlaceId(string placeId);

        /// <summary>
        /// Геокодирует адрес в координаты
        /// </summary>
        ///<param name="city">Название города</param>
        ///<param name="street">Название улицы</param>
        ///<param name="houseNumber">Номер дома</param>
        ///<param name="apiKey">Ключ для Google API</param>
        Task<List<Results>> GeocodeByAddress(string city, string street, string houseNumber,
            string apiKey = "YOUR_GOOGLE_API_KEY");

        /// <summary>
        /// Возвращает точный адрес по месту нахождения
        /// </summary>
        ///<param name="latitude">Широта</param>
        ///<param name="longitude">Долгота</param>
        ///<param name="apiKey">Ключ для Google API</param>
        Task<List<Results>> GeocodeByLocation(double latitude, double longitude,
            string apiKey = "YOUR_GOOGLE_API_KEY");
    }
}
