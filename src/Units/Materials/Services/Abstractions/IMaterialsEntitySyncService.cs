using welbeTra.Core.Units.Materials.Entities;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace welbeTra.Core.Units.Materials.Services.Abstractions
{
	/// <summary>
	/// Сервис синхронизации материалов в БД
	/// </summary>
	public interface IMaterialsEntitySyncService
	{
		/// <summary>
		/// Создает материалы, которых еще нет или обновляет
		/// </summary>
		/// <param name="materialEntities">Список материалов</param>
		Task<List<MaterialEntity>> InsertOrUpdate(List<MaterialEntity> materialEntities);

		/// <summary>
		/// Создает материалы, которых еще нет или обновляет, игнорируя поле обновления
		/// </summary>
		/// <param name="materialEntities">Список материалов</param>
		Task<List<MaterialEntity>> InsertOrUpdateWithoutTime(List<MaterialEntity> materialEntities);

		/// <summary>
		/// Удаляет материалы по списку их Id
		/// </summary>
		/// <param name="materialIds">Список Id-ов материалов</param>
		Task Delete(List<string> materialIds);
	}
}
