/*
 * Pairs a transfer type enum value with a display name.
 */
namespace welbeTra.Core.Units.Financial.Models
{
    using Enums;

    public class MoneyTransferType
    {
        public string Name { get; set; }

        public MoneyTransferTypeEnum Type { get; set; }
    }
}
