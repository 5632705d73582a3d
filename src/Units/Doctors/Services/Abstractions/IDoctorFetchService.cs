using welbeTra.Core.Common.Models;
using welbeTra.Core.Units.Doctors.Entities;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace welbeTra.Core.Units.Doctors.Services.Abstractions
{
	/// <summary>
	/// Сервис получения врачей опираясь на коллекцию Id
	/// </summary>
	public interface IDoctorFetchService
	{
		/// <summary>
		/// Получить сущности врачей с такими же Id из переданного списка
		/// </summary>
		/// <param name="ids">Список Id врачей</param>
		Task<TryResult<List<DoctorEntity>>> FetchDoctors(List<string> ids);
	}
}
