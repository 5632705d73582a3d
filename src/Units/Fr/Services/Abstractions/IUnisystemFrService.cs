using welbeTra.Core.Units.Departments.Enums;
using welbeTra.Core.Units.Fr.Models;
using welbeTra.Core.Units.Orders.Models;
using welbeTra.Core.Units.Payments.Models;
using System.Collections.Generic;

namespace welbeTra.Core.Units.Fr.Services.Abstractions
{
	/// <summary>
	///  Интерфейс сервиса для отчета X предназначен для выполнения команд на фискальном регистраторе "УНИСИСТЕМ".
	/// </summary>
	public interface IUnisystemFrService
    {
		/// <summary>
		/// Номер COM - порта.
		/// </summary>
		string PortNumber { get; set; }

		/// <summary>
		/// Скорость передачи данных.
		/// </summary>
		int PortSpeed { get; set; }

		/// <summary>
		/// Пароль кассира.
		/// </summary>
		int Password { get; set; }

		/// <summary>
		/// Инициализация ФР.
		/// </summary>
		void InitFrClient();

		/// <summary>
		/// Печатает чек заказа на ФР.
		/// </summary>
		/// <param name="services"> Список услуг.</param>
		/// <param name="paymentType"> Тип платежа.</param>
		/// <param name="taxType"> Налоговый признак.</param>
		/// <returns>Результат печати чека заказа.</returns>
		TryFrResult<FrResult> PrintOrderOnFr(IEnumerable<OrderServicePOCO> services, PaymentType paymentType, TaxTypeEnum taxType);

		/// <summary>
		/// Внесение или выдача денег из кассы фискального регистратора
		/// </summary>
		/// <param name="amount">Сумма внесения/выдачи денег из кассы.</param>
		/// <returns>Результат внесения/выдачи денег из кассы.</returns>
		TryFrResult<FrResult> GetMoneyFromCashbox(double amount);

		/// <summary>
		/// Внесение или выдача денег из кассы фискального регистратора
		/// </summary>
		/// <param name="amount">Сумма внесения/выдачи денег из кассы.</param>
		/// <returns>Результат внесения/выдачи денег из кассы.</returns>
		TryFrResult<FrResult> AddMoneyToCashbox(double amount);

		/// <summary>
		/// Печатает чек о возврате на ФР
		/// </summary>
		/// <param name="orderServices">Напечатанные услуги в заказе</param>
		/// <param name="paymentType">Тип платежа</param>
		/// <param name="taxType">Тип налога</param>
		/// <returns>Результат возврата чека</returns>
		TryFrResult<FrResult> RefundOrder(List<OrderServicePOCO> orderServices, PaymentType paymentType, TaxTypeEnum taxType);

		/// <summary>
		/// Печатает пустой чек на ФР
		/// </summary>
		/// <returns>Результат печати чека</returns>
		TryFrResult<FrResult> PrintEmptyReceipt();

		/// <summary>
		/// Отменить текущий чек на фискальном регистраторе.
		/// </summary>
		/// <returns>Не возвращает возможные ошибки отмены чека.</returns>
		TryFrResult<FrResult> CancelReceiptOnFr();

		/// <summary>
		/// Отчёт о состоянии кассы
		/// </summary>
		/// <returns>Информация о состоянии кассы</returns>
		TryFrResult<FrCashboxResult> GetCashboxInfo();

		/// <summary>
		/// Печатает X - отчет об итогах смены
		/// </summary>
		/// <returns>Результат печати х отчета</returns>
		TryFrResult<FrResult> ExecuteXReport();

		/// <summary>
		/// Печатает Z - отчет об итогах смены
		/// </summary>
		/// <returns>Результат закрытия смены</returns>
		TryFrResult<FrResult> ExecuteZReport();

		/// <summary>
		/// Проверить, не больше ли 23 часов смена
		/// </summary>
		TryFrResult<FrDutyResult> CheckIfDutyGreaterThan23Hours();

		/// <summary>
		/// Проверить, не больше ли 24 часов смена
		/// </summary>
		TryFrResult<FrDutyResult> CheckIfDutyGreaterThan24Hours();
	}
}
