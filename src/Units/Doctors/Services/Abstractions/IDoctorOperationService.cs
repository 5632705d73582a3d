using welbeTra.Core.Common.Models;
using welbeTra.Core.Units.Doctors.Models;
using System.Threading.Tasks;

namespace welbeTra.Core.Units.Doctors.Services.Abstractions
{
	/// <summary>
	/// Операции с врачами
	/// </summary>
	public interface IDoctorOperationService
	{
		/// <summary>
		/// Сохранить врача в бд и на сервере
		/// </summary>
		/// <param name="doctorData">Данные врача</param>
		Task<TryResult<string>> SaveDoctor(Doctor doctorData);
	}
}
