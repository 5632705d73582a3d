using welbeTra.Core.Units.Duties.Entities;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace welbeTra.Core.Units.Duties.Services.Abstractions
{
	/// <summary>
	/// Сервис синхронизации смен в БД
	/// </summary>
	public interface IDutiesEntitySyncService
	{
		/// <summary>
		/// Создает смены, которых еще нет или обновляет
		/// </summary>
		/// <param name="dutyEntities">Список смен</param>
		Task<List<DutyEntity>> InsertOrUpdate(List<DutyEntity> dutyEntities);

		/// <summary>
		/// Удаляет смены по списку их Id
		/// </summary>
		/// <param name="dutyIds">Список Id-ов смен</param>
		Task Delete(List<string> dutyIds);
	}
}
