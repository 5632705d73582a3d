using System.Threading.Tasks;

namespace welbeTra.Core.Units.Doctors.Services.Abstractions
{
	/// <summary>
	/// Сервис синхронизации врачей
	/// </summary>
	public interface IDoctorsSyncService
	{
		/// <summary>
		/// Синхронизировать все данные с сервера
		/// </summary>
		Task<bool> SyncDoctors();
	}
}
