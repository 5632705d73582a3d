using System.Threading.Tasks;

namespace welbeTra.Core.Units.OrderRefunds.Services.Abstractions
{
	/// <summary>
	/// Сервис синхронизации возвратов по заказу
	/// </summary>
	public interface IOrderRefundsSyncService
	{
		/// <summary>
		/// Синхронизировать все данные с сервера
		/// </summary>
		Task<bool> SyncOrderRefunds();
	}
}
