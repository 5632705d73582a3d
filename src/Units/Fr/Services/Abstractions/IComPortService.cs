using welbeTra.Core.Units.Fr.Models;
using System.Collections.Generic;

namespace welbeTra.Core.Units.Fr.Services.Abstractions
{
	/// <summary>
	/// Сервис по работе с COM - портом.
	/// </summary>
	public interface IComPortService
	{
		/// <summary>
		/// Получить количество и список COM - портов.
		/// </summary>
		/// <returns>Найденные COM - порты.</returns>
		List<ComPort> GetComPorts();

		/// <summary>
		/// Возвращает список скоростей COM - портов.
		/// </summary>
		/// <returns>Список скоростей COM - портов.</returns>
		List<int> GetComPortsSpeed();
	}
}
