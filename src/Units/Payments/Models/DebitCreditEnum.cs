/*
 * Two-way marker with implicit values: Debit is 0 and Credit is 1.
 */
namespace welbeTra.Core.Units.Payments.Models
{
    public enum DebitCreditEnum
    {
        Debit,

        Credit
    }
}
