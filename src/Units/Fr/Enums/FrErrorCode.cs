namespace welbeTra.Core.Units.Fr.Enums
{
	/// <summary>
	/// Код ошибки ФР
	/// </summary>
	public enum FrErrorCode
	{
		/// <summary>
		/// Драйвер ФР не подключен.
		/// </summary>
		NoLibraryConnected = -1,

		/// <summary>
		/// Выполнение успешно завершено.
		/// </summary>
		Ok = 0,

		/// <summary>
		/// Невозможно запустить команду.
		/// </summary>
		CannotLaunchCommand = 1,

		/// <summary>
		/// Невозможно исполнить команду.
		/// </summary>
		ConnotHandleCommand = 2,

		/// <summary>
		/// Отсутствует код команды.
		/// </summary>
		NoCommandCode = 3,

		/// <summary>
		/// Неверная длина массива данных команды.
		/// </summary>
		LotCommandData = 4,

		/// <summary>
		/// Неверно указаны параметры команды.
		/// </summary>
		LackCommandData = 5,

		/// <summary>
		/// Ошибка при получении данных ответа от ФР.
		/// </summary>
		ReceiveDataError = 6,

		/// <summary>
		/// Неизвестная команда.
		/// </summary>
		BadCommandId = 7,

		/// <summary>
		/// Невозможно исполнить команду.
		/// </summary>
		CannotExecuteCommand = 8,

		/// <summary>
		/// Ошибка регистрации.
		/// </summary>
		EnterError = 10,

		/// <summary>
		/// Необходимо сделать отчёт по закрытию смены.
		/// </summary>
		NeedToMakeZ1Report = 11,

		/// <summary>
		/// Запрещена скидка/надбавка после скидки/надбавки
		/// </summary>
		DiscountChargeRestricted = 12,

		/// <summary>
		/// На чеке всего возможное количество предметов расчета.
		/// </summary>
		ReceiptOverflow = 13,

		/// <summary>
		/// Команда запрещена в текущем режиме.
		/// </summary>
		CommandRestricted = 14,

		/// <summary>
		/// Кассир не зарегистрирован.
		/// </summary>
		CashierNotRegisterd = 15,

		/// <summary>
		/// Сумма скидки/надбавки больше суммы предметов расчета в чеке.
		/// </summary>
		NegativeSum = 16,

		/// <summary>
		/// Количество предметов расчета по чеку меньше нуля.
		/// </summary>
		NegativeItemsCount = 17,

		/// <summary>
		/// В закрытой смене более 24 часов.
		/// </summary>
		DutyTimeExpired = 18,

		/// <summary>
		/// Запрограммирован неизвестный тип оплаты.
		/// </summary>
		BadPaymentType = 19,

		/// <summary>
		/// Сумма чека меньше суммы покрытия.
		/// </summary>
		BadMissedPrice = 20,

		/// <summary>
		/// Неверные параметры в команде.
		/// </summary>
		BadParameterAtCommandEntry = 21,

		/// <summary>
		/// Предмет расчета из чека операции подачи нельзя изменить.
		/// </summary>
		ItemInOpenReceiptCannotEdit = 22,

		/// <summary>
		/// Запрограммированный предмет продажи не найден.
		/// </summary>
		BadProgrammedItem = 23,

		/// <summary>
		/// Не задано количество предмета продажи.
		/// </summary>
		BadMissedItemBarcode = 24,

		/// <summary>
		/// Не задан код предмета продажи.
		/// </summary>
		BadMissedItemCode = 27,

		/// <summary>
		/// Данный код предмета продажи не является весовым.
		/// </summary>
		ItemNotWeight = 28,

		/// <summary>
		/// Память ФР заполнена более чем на 95%.
		/// </summary>
		MemoryAlmostFull = 29,

		/// <summary>
		/// Память ФР заполнена полностью.
		/// </summary>
		MemoryFull = 30,

		/// <summary>
		/// Память ФР заполнена полностью при инициализации.
		/// </summary>
		InitializationMemoryFull = 31,

		/// <summary>
		/// В операции подачи существуют суточные операции оплаты.
		/// </summary>
		DelayedOperationExistCannotPay = 32,

		/// <summary>
		/// Отказ платежной карты.
		/// </summary>
		ClientCardDeclined = 33,

		/// <summary>
		/// В ФР не хватает денег для выдачи сдачи.
		/// </summary>
		NoMoneyForChange = 34,

		/// <summary>
		/// Запрещена оплата частями.
		/// </summary>
		CombinedPaymentRestricted = 35,

		/// <summary>
		/// Неверный номер кассира.
		/// </summary>
		WrongCashierNumber = 36,

		/// <summary>
		/// Недостаточно места для программирования предмета.
		/// </summary>
		LackOfEmptySpace = 37,

		/// <summary>
		/// Недостаточно места для записи в журнал ФР.
		/// </summary>
		LackOfSpaceInJournal = 38,

		/// <summary>
		/// Недостаточно места для заполнения списка позиций в чеке.
		/// </summary>
		LackOfSpaceInItemsList = 39,

		/// <summary>
		/// Недостаточно места для заполнения списка предметов в текущей смене в архиве.
		/// </summary>
		LackOfSpaceInArchive = 40,

		/// <summary>
		/// Код предмета расчета является комплексным.
		/// </summary>
		RestrictedItemIsComplex = 41,

		/// <summary>
		/// Код предмета расчета отсутствует в комплексном предмете расчета.
		/// </summary>
		CodeNotInComplex = 42,

		/// <summary>
		/// ФР занят, невозможно выполнить команду.
		/// </summary>
		FrBusyCannotExecuteCommand = 43,

		/// <summary>
		/// Необходимо сделать отчёт о регистрации кассира.
		/// </summary>
		NeedToMake501Report = 44,

		/// <summary>
		/// Неверный пароль кассира.
		/// </summary>
		WrongCashierPassword = 45,

		/// <summary>
		/// Код предмета расчета является комплексным.
		/// </summary>
		CannotSellComplex = 46,

		/// <summary>
		/// Цена предмета расчета определена.
		/// </summary>
		ItemPriceDetermined = 47,

		/// <summary>
		/// Внесение нулевого количества для возобновления работы ФР запрещено.
		/// </summary>
		CancelRestricted = 48,

		/// <summary>
		/// Итог чека превышает сумму накопления юридического лица.
		/// </summary>
		SellRestricted = 49,

		/// <summary>
		/// Ошибка чтения памяти.
		/// </summary>
		MemoryReadError = 50,

		/// <summary>
		/// Неверный заводской номер.
		/// </summary>
		WrongManufacturerNumber = 51,

		/// <summary>
		/// Ошибка записи во флэш-память.
		/// </summary>
		ErrowWritingIntoFlash = 52,

		/// <summary>
		/// Нельзя удалять предмет во время операции с документом.
		/// </summary>
		DeleteItemRestricted = 54,

		/// <summary>
		/// Нет данных в памяти ФР.
		/// </summary>
		NoDataInMemory = 55,

		/// <summary>
		/// Неверный пароль налогового инспектора.
		/// </summary>
		WrongTaxInsperctorPassword = 56,

		/// <summary>
		/// Нельзя выполнить команду.
		/// </summary>
		NotReadyToExecuteCommand = 57,

		/// <summary>
		/// Неверный пароль администратора.
		/// </summary>
		WrongAdminPassword = 58,

		/// <summary>
		/// ФР заблокирован на 72 часа.
		/// </summary>
		FrBlocked72Hours = 60,

		/// <summary>
		/// The value is set explicitly because the codes are numbers exchanged with the register.
		/// Renumbering this member, or letting it fall back to an implicit value, would make a
		/// received code map to the wrong member.
		/// </summary>
		FrNotPersonalized = 61,

		/// <summary>
		/// The gaps between explicit values are intentional. Any member added to fill a gap must
		/// take exactly the number the register uses for that condition.
		/// </summary>
		NotThermoHeadVal = 70,

		/// <summary>
		/// В одном из последних ФН отсутствуют данные о размере ОФД и/или об экспирации.
		/// </summary>
		ServiceDateOverflow = 79,

		/// <summary>
		/// Ошибка записи в память.
		/// </summary>
		ErrorWritingInMemory = 80,

		/// <summary>
		/// Ошибка часов.
		/// </summary>
		ErrorClock = 81,

		/// <summary>
		/// Explicit values also keep serialized or logged numbers stable across builds. Reordering
		/// the members is harmless only while each one keeps its assigned number.
		/// </summary>
		ErrorDataInInterface = 82,
		
		/// <summary>
		/// Нельзя протянуть чек из-за того, что к меняется дата или нет индикатора клиента.
		/// </summary>
		NoClientIndicator = 86,

		/// <summary>
		/// Нет бумаги в ФР.
		/// </summary>
		NoPaper = 97,

		/// <summary>
		/// Only WrongCommand is given a number in this block. Every later member gets the previous
		/// value plus one, so PortError is 301 and PrinterNotReady is 323.
		/// </summary>
		WrongCommand = 300,
		/// <summary>
		/// Inserting, removing or reordering a member anywhere in this block shifts the numbers of
		/// all the members after it. For example, a new member placed here would take 301 and push
		/// PortError to 302.
		/// </summary>
		PortError = 301,
		WrongParameters = 302,
		WrongParametersCount = 303,
		WrongData = 304,
		PortClosed = 305,
		NoData = 306,
		NotSupported = 307,
		CashboxNotAvaliable = 308,
		/// <summary>
		/// UnknownErrorCode is just one member of the sequence at 309. Nothing in this enum makes
		/// it a catch-all, so an unmatched number still converts to a bare FrErrorCode value with
		/// no name.
		/// </summary>
		UnknownErrorCode = 309,
		WritingRestricted = 310,
		ReadingError = 311,
		WritingError = 312,
		WrongNDSRecord = 313,
		OperationCanceled = 314,
		WrongFrModel = 315,
		DataNotExist = 316,
		FrDisabled = 317,
		FileNotFound = 318,
		ErrorExist = 319,
		WrongIncomingData = 320,
		CommandDisabled = 321,
		ComingSoon = 322,
		/// <summary>
		/// This is the last member of the sequential block. Appending new codes after it, or giving
		/// them explicit values, leaves the existing numbers untouched.
		/// </summary>
		PrinterNotReady = 323
	}
}
