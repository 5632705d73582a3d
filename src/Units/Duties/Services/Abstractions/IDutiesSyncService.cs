using System.Threading.Tasks;

namespace welbeTra.Core.Units.Duties.Services.Abstractions
{
	/// <summary>
	/// Сервис синхронизации смен
	/// </summary>
	public interface IDutiesSyncService
	{
		/// <summary>
		/// Синхронизировать все данные с сервера
		/// </summary>
		Task<bool> SyncDuties();
	}
}
