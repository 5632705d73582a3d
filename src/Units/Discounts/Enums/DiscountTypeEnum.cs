namespace welbeTra.Core.Units.Discounts.Enums
{
    /// <summary>
    /// Тип скидки
    /// </summary>
    public enum DiscountTypeEnum
    {
        /// <summary>
        /// Zero value, so an unset type reads as Default; SearchDiscounts uses it as its parameter
        /// default.
        /// </summary>
        Default = 0,

        /// <summary>
        /// Скидка в процентах (на всю заявку)
        /// </summary>
        PercentInclude = 1,

        /// <summary>
        /// Скидка в процентах (на конкретные услуги)
        /// </summary>
        PercentExclude = 2,

        /// <summary>
        /// Скидка в суммовом эквиваленте
        /// </summary>
        SumInclude = 3,
    }
}
