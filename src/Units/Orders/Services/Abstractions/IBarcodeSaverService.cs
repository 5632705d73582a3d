namespace welbeTra.Core.Units.Orders.Services.Abstractions
{
	/// <summary>
	/// Сохранение штрих - кода
	/// </summary>
	public interface IBarcodeSaverService
    {
		/// <summary>
		/// Установить актуальный штрих - код
		/// </summary>
		/// <param name="barcode">Актуальный штрих - код</param>
		void SetLastBarcode(long barcode);

		/// <summary>
		/// Получить актуальный штрих - код
		/// </summary>
		long GetActualBarcode();
	}
}
