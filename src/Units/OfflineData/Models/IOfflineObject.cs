namespace welbeTra.Core.Units.OfflineData.Models
{
	/// <summary>
	/// Интефейс для объектов, которые могут работать в оффлайн - режиме
	/// </summary>
	public interface IOfflineObject
	{
		/// <summary>
		/// Идентификатор локально созданного объекта
		/// </summary>
		string Id { get; set; }
	}
}
