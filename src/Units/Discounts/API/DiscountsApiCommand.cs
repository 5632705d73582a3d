/*
 * Defines the discount API commands as static instances of a typesafe enum, each pairing a number
 * with a name; request commands and a response command are grouped by region.
 */
using welbeTra.Core.Common.Network.Rest.Enums;

namespace welbeTra.Core.Units.Discounts.API
{
    internal class DiscountsApiCommand : TypesafeEnum
    {
        public DiscountsApiCommand(int value, string name) : base(value, name) { }

        #region Requests
        /// <summary>
        /// Static readonly fields are created once during type initialization, so every use shares
        /// the same instance.
        /// </summary>
        public static readonly DiscountsApiCommand GetUpdatedDiscounts
            = new DiscountsApiCommand(1, "get_updated_discounts");

        public static readonly DiscountsApiCommand GetDiscounts
                    = new DiscountsApiCommand(2, "get_discounts");

        public static readonly DiscountsApiCommand AddDiscount
            = new DiscountsApiCommand(3, "add_discount");

        public static readonly DiscountsApiCommand EditDiscount
            = new DiscountsApiCommand(4, "edit_discount");
        #endregion Requests

        #region Responses
        /// <summary>
        /// Its name, update_discount, matches none of the request names above.
        /// </summary>
        public static readonly DiscountsApiCommand OnUpdateDiscount
            = new DiscountsApiCommand(4, "update_discount");
        #endregion Responses 
    }
}
