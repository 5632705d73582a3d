using welbeTra.Core.Common.Models;
using welbeTra.Core.Units.Materials.Models;
using System.Threading.Tasks;

namespace welbeTra.Core.Units.Materials.Services.Abstractions
{
	/// <summary>
	/// Операции над материалами
	/// </summary>
	public interface IMaterialOperationService
	{
		/// <summary>
		/// Создает материал, по возможности на сервере
		/// </summary>
		/// <param name="materialData">Данные для создания материала</param>
		Task<TryResult<string>> CreateMaterial(Material materialData);

		/// <summary>
		/// Обновляет материал, по возможности на сервере
		/// </summary>
		/// <param name="materialData">Данные для обновления материала</param>
		Task<TryResult<string>> UpdateMaterial(Material materialData);
	}
}
