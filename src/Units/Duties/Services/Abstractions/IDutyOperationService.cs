using System.Threading.Tasks;

namespace welbeTra.Core.Units.Duties.Services.Abstractions
{
	/// <summary>
	/// Операции над сменами
	/// </summary>
	public interface IDutyOperationService
	{
		/// <summary>
		/// Открывает смену
		/// </summary>
		/// <param name="departmentId">Идентификатор отделения</param>
		/// <param name="userId">Идентификатор пользователя</param>
		Task OpenDutyIfNotExist(string departmentId, string userId);

		/// <summary>
		/// Закрывает смену
		/// </summary>
		/// <param name="departmentId">Идентификатор отделения</param>
		/// <returns>Успешно ли закрыта смена</returns>
		Task<bool> CloseDuty(string departmentId);
	}
}
