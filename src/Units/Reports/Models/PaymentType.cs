/*
 * Pairs a display name with a Payments.Models payment type value.
 */
using welbeTra.Core.Units.Payments.Models;

namespace welbeTra.Core.Units.Reports.Models
{
    public class PaymentType
    {
        public string Name { get; set; }

        public Payments.Models.PaymentType Type { get; set; }
    }
}
