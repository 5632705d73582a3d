using welbeTra.Core.Common.Models;
using welbeTra.Core.Units.Duties.DTO;
using welbeTra.Core.Units.Duties.Models;
using System.Threading.Tasks;

namespace welbeTra.Core.Units.Duties.API.Abstractions
{
	/// <summary>
	/// Сервис апи - слоя для смен
	/// </summary>
	public interface IDutiesApiService
	{
		/// <summary>
		/// Получить актуальные данные смен
		/// </summary>
		Task<TryApiResult<GetDutiesResponse>> GetOpenDuties();

		/// <summary>
		/// Есть ли открытая смена у подразделения
		/// </summary>
		/// <param name="dutyData">Входные данные запроса</param>
		Task<TryApiResult<GetDutyResponse>> GetDuty(GetDutyData dutyData);

		/// <summary>
		/// Открыть или закрыть смену
		/// </summary>
		/// <param name="duty">Входные данные запроса</param>
		Task<TryOfflineApiResult<SaveDutyResponse>> SaveDuty(Duty duty);
	}
}
