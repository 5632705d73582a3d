using welbeTra.Core.Units.Duties.Entities;
using System.Threading.Tasks;
using System.Collections.Generic;

namespace welbeTra.Core.Units.Duties.Services.Abstractions
{
	/// <summary>
	/// Получения значений из кэша db
	/// </summary>
	public interface IDutyCacheService
	{
		/// <summary>
		/// Возвращает смену по переданному Id из кэша
		/// </summary>
		/// <param name="dutyId">Идентификатор смены</param>
		Task<DutyEntity> GetDuty(string dutyId);

		/// <summary>
		/// Возвращает список смен, поддерживает пагинацию
		/// </summary>
		/// <param name="offset">смещение</param>
		/// <param name="limit">лимит смен на страницу</param>
		Task<List<DutyEntity>> GetDuties(int offset, int limit = 20);

		/// <summary>
		/// Получить открытую смену
		/// </summary>
		/// <param name="departmentId">Идентификатор отделения</param>
		Task<DutyEntity> GetOpenDuty(string departmentId);
	}
}
