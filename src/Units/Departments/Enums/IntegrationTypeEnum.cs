namespace welbeTra.Core.Units.Departments.Enums
{
    /// <summary>
    /// Тип интеграции подразделения с сторонними системами
    /// </summary>
    public enum IntegrationTypeEnum
    {
        /// <summary>
        /// Без выбора
        /// </summary>
        Default = 0,

        /// <summary>
        /// Prinovex
        /// </summary>
        Prinovex = 1,
    }
}
