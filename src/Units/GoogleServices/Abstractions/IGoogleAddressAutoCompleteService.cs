using welbeTra.Core.Common.Models;
using welbeTra.Core.Units.GoogleServices.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace welbeTra.Core.Units.GoogleServices.Abstractions
{
    /// <summary>
    /// Обертка для запросов Google autocomplete
    /// </summary>
    public interface IGoogleAddressAutoCompleteService
    {
        /// <summary>
        /// Получить закодированные адреса Киева, соответствующие input
        /// </summary>
        /// <param name="input">Входной текст запроса</param>
        Task<List<string>> GetCities(string input);

        /// <summary>
        /// Получить закодированные адреса улиц, соответствующие input
        /// </summary>
        /// <param name="input">Входной текст запроса</param>
        Task<List<string>> GetStreets(string input);

        /// <summary>
        /// Получить адреса
        /// </summary>
        /// <param name="userInput">Текст запроса</param>
        Task<TryResult<List<Predictions>>> GetAddresses(string userInput);
    }
}
