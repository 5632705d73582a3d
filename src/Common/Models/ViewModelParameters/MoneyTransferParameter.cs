/*
 * Operation parameter that also carries a MoneyTransferPOCO, which starts as null unless it is
 * set.
 */
using welbeTra.Core.Common.Enums;
using welbeTra.Core.Units.Financial.Models;

namespace welbeTra.Core.Common.Models.ViewModelParameters
{
    public class MoneyTransferParameter : ViewModelOperationParameter
    {
        public MoneyTransferPOCO MoneyTransfer { get; set; }
    }
}
