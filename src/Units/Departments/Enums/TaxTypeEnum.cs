namespace welbeTra.Core.Units.Departments.Enums
{
    /// <summary>
    /// Тип налогооблажения
    /// </summary>
    public enum TaxTypeEnum
    {
        /// <summary>
        /// Едиый налог
        /// </summary>
        TypeE = 0,

        /// <summary>
        /// НДС 20%
        /// </summary>
        TypeA = 1,

        /// <summary>
        /// НДС 15%
        /// </summary>
        TypeB = 2,

        /// <summary>
        /// НДС 7%
        /// </summary>
        TypeV = 3,

        /// <summary>
        /// НДС 10%
        /// </summary>
        TypeG = 4,

        /// <summary>
        /// Без НДС
        /// </summary>
        TypeD = 5
    }
}
