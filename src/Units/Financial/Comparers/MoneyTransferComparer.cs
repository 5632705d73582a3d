/*
 * Sorts money transfers by their long Date with the largest first, placing nulls after real items;
 * callers share the one Instance because the constructor is private.
 */
namespace welbeTra.Core.Units.Financial.Comparers
{
    using System.Collections.Generic;
    using Models;

    public class MoneyTransferComparer : IComparer<MoneyTransferPOCO>
    {
        public static IComparer<MoneyTransferPOCO> Instance { get; } = new MoneyTransferComparer();

        private MoneyTransferComparer()
        {
        }

        public int Compare(MoneyTransferPOCO x, MoneyTransferPOCO y)
        {
            if (y == null)
                return -1;

            if (x == null)
                return 1;

            // The swapped operands give descending order, so a Date of 200 sorts before 100.
            return y.Date.CompareTo(x.Date);
        }
    }
}
