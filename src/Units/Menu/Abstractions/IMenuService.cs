using welbeTra.Core.Units.Menu.Models;
using MvvmCross.Core.ViewModels;
using System.Collections.Generic;

namespace welbeTra.Core.Units.Menu.Abstractions
{
	/// <summary>
	/// Сервис для работы с меню
	/// </summary>
	interface IMenuService
	{
		/// <summary>
		/// Возвращает пункты меню для пользователя, относящиеся к виевмодели
		/// </summary>
		/// <param name="viewModel">Входная View - модель</param>
		/// <returns>Список пунктов меню</returns>
		IEnumerable<CoreMenuItem> GetMenuForViewModel(IMvxViewModel viewModel);
	}
}
