using welbeTra.Core.Units.Doctors.Entities;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace welbeTra.Core.Units.Doctors.Services.Abstractions
{
	/// <summary>
	/// Сервис синхронизации связей врачей и клиник, находящихся в базе данных
	/// </summary>
	public interface IDoctorClinicsEntitySyncService
	{
		/// <summary>
		/// Удаляет связи между врачом и клиникой в базе данных
		/// </summary>
		/// <param name="doctorId">Id врача</param>
		/// <param name="clinicId">Id клиники</param> 
		Task Delete(string doctorId, string clinicId);

		/// <summary>
		/// Удаляет связи врачей и клиник в базе данных по списку Id врачей
		/// </summary>
		/// <param name="doctorIds">Список Id-ов врачей</param> 
		Task Delete(List<string> doctorIds);

		/// <summary>
		/// Добавляет сущность связи врача и клиники в таблицу <see cref="DoctorClinicEntity"/>
		/// </summary>
		/// <param name="doctorClinicEntity">Сущность <see cref="DoctorClinicEntity"/></param>
		Task Insert(DoctorClinicEntity doctorClinicEntity);

		/// <summary>
		/// Добавляет список сущностей связей врачей и клиник в таблицу <see cref="DoctorClinicEntity"/>
		/// </summary>
		/// <param name="doctorClinicEntities">Список сущностей <see cref="DoctorClinicEntity"/></param>
		Task<List<DoctorClinicEntity>> Insert(List<DoctorClinicEntity> doctorClinicEntities);
	}
}
