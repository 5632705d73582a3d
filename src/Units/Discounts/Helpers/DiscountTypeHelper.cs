/*
 * Holds the three discount types with their translated display names, and looks one up by its enum
 * value.
 */
using System.Collections.Generic;
using System.Linq;
using welbeTra.Core.Resources;
using welbeTra.Core.Units.Discounts.Enums;
using welbeTra.Core.Units.Discounts.Models;

namespace welbeTra.Core.Units.Discounts.Helpers
{
	public static class DiscountTypeHelper
	{
        /// <summary>
        /// This list is built once, during static initialization. Each name is the text
        /// Translator.GetText returned at that moment, so the names do not follow a later change of
        /// language.
        /// </summary>
        public static readonly List<DiscountType> DiscountTypes = new List<DiscountType>
        {
            new DiscountType
            {
                Type=DiscountTypeEnum.PercentInclude,
                Name=Translator.GetText("PercentIncludeString")
            },
            new DiscountType
            {
                Type=DiscountTypeEnum.PercentExclude,
                Name=Translator.GetText("PercentExcludeString")
            },
            new DiscountType
            {
                Type=DiscountTypeEnum.SumInclude,
                Name=Translator.GetText("SumIncludeString")
            }
        };
        
        /// <summary>
        /// Получить скидку по ее типу
        /// </summary>
        /// <returns>The current discount.</returns>
        /// <param name="discountType">Discount type.</param>
        public static DiscountType GetCurrentDiscount(DiscountTypeEnum discountType)
		{
			// A linear search over the three entries; any enum value not listed here gives null.
			return DiscountTypes.FirstOrDefault(x => x.Type == discountType);
		}
	}
}
