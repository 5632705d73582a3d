/*
 * Defines the payment API commands as typed enum values, each pairing an integer with a snake_case
 * command name.
 */
#region Using Directives

using welbeTra.Core.Common.Network.Rest.Enums;

#endregion

namespace welbeTra.Core.Units.Payments.API
{
    public class PaymentApiCommand : TypesafeEnum
    {
        #region Construction

        /// <summary>
        /// The constructor is public, so callers can create commands beyond the static ones; the
        /// value and name are handed straight to TypesafeEnum.
        /// </summary>
        public PaymentApiCommand ( int value, string name )
            :
            base ( value, name )
        {

        }

        #endregion

        #region Public Static Enum Values

        // The list of available Api Commands.
        public static readonly PaymentApiCommand GetPayments = new PaymentApiCommand(1, "get_payments");
        /// <summary>
        /// Each static field is created once per type and then shared.
        /// </summary>
        public static readonly PaymentApiCommand GetUpdatedPayments = new PaymentApiCommand(2, "get_updated_payments");
        public static readonly PaymentApiCommand AddPayment = new PaymentApiCommand(3, "add_payment");
        public static readonly PaymentApiCommand OnUpdatePayment = new PaymentApiCommand(3, "update_payment");


        #endregion
    }
}
