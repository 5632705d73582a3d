using welbeTra.Core.Units.Fr.Enums;

namespace welbeTra.Core.Units.Fr.Services.Abstractions
{
	/// <summary>
	/// Обработчик ответов от ФР.
	/// </summary>
	public interface IFrResponseHandlerService
	{
		/// <summary>
		/// Проверяет ответ от ФР.
		/// </summary>
		/// <returns>Успешно ли выполнилась функция в ФР.</returns>
		bool CheckResponse(FrErrorCode response);
	}
}
