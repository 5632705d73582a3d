/*
 * Defines fixed, shared command objects for the cashbox REST API, each pairing an integer with a
 * lowercase underscore name handed to the TypesafeEnum base.
 */
using welbeTra.Core.Common.Network.Rest.Enums;

namespace welbeTra.Core.Units.Financial.API
{
    /// <summary>
    /// REST API commands for CashboxServer REST API.
    /// </summary>
    public class CashboxApiCommand : TypesafeEnum {

        /// <summary>
        /// Passes both values straight to the base class without any checks.
        /// </summary>
        public CashboxApiCommand(int value, string name) : base(value, name)
        {
        }

        /// <summary>
        /// Static readonly fields are built once during type initialization and cannot be
        /// reassigned, so every caller shares these instances.
        /// </summary>
        public static readonly CashboxApiCommand GetCashboxes = new CashboxApiCommand(1, "get_cashboxes");
        public static readonly CashboxApiCommand GetMoneyTransfers = new CashboxApiCommand(2, "get_money_transfers");
        public static readonly CashboxApiCommand AddMoneyTransfer = new CashboxApiCommand(3, "add_money_transfer");
        public static readonly CashboxApiCommand EditMoneyTransfer = new CashboxApiCommand(3, "edit_money_transfer");
        public static readonly CashboxApiCommand GetTransferArticles = new CashboxApiCommand(4, "get_transfer_articles");
        public static readonly CashboxApiCommand DeleteMoneyTransfer = new CashboxApiCommand(3, "delete_money_transfer");
    }
}
