/*
 * Two small payloads: one holds only an amount, the other an amount with a payment type. Both
 * expose public mutable fields that their constructors set.
 */
using welbeTra.Core.Units.Payments.Models;

namespace welbeTra.Core.ViewModels.Orders.ViewModelUnits
{
    public class PaymentTypeViewModelParameter
    {
        public double Amount;
        

        public PaymentTypeViewModelParameter(double amount)
        {
            Amount = amount;
        }
    }

    public class PaymentViewModelParameter
    {
        public double Amount;
        public PaymentType Type;
       
        public PaymentViewModelParameter(double amount, PaymentType type)
        {
            Amount = amount;
            Type = type;
        }
    }
}
