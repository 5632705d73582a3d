using welbeTra.Core.Units.Doctors.Entities;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace welbeTra.Core.Units.Doctors.Services.Abstractions
{
	/// <summary>
	/// Сервис синхронизации врачей в БД
	/// </summary>
	public interface IDoctorsEntitySyncService
	{
		/// <summary>
		/// Создает врачей, которых еще нет или обновляет
		/// </summary>
		/// <param name="doctorEntities">Список врачей</param>
		Task<List<DoctorEntity>> InsertOrUpdate(List<DoctorEntity> doctorEntities);

		/// <summary>
		/// Создает врачей, которых еще нет или обновляет, игнорируя поле обновления
		/// </summary>
		/// <param name="doctorEntities">Список врачей</param>
		Task<List<DoctorEntity>> InsertOrUpdateWithoutTime(List<DoctorEntity> doctorEntities);

		/// <summary>
		/// Удаляет врачей по списку их Id
		/// </summary>
		/// <param name="doctorIds">Список Id-ов врачей</param>
		Task Delete(List<string> doctorIds);
	}
}
