/*
 * Payment methods with implicit values: Cash is 0, Card is 1 and Bank is 2.
 */
namespace welbeTra.Core.Units.Payments.Models
{
    public enum PaymentType
    {
        Cash,

        Card,
        
        Bank
    }
}
