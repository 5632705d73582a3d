using System.Collections.Generic;
using welbeTra.Core.Units.Orders.Models;

namespace welbeTra.Core.Units.Orders.Comparers
{
    /// <summary>
    /// Сравнитель заказей. Используется для определенения последовательности отображения заказей на плашках от новых к старым.
    /// </summary>
    public class OrderComparer : IComparer<OrderPOCO>
    {
        #region Public methods

        /// <summary>
        /// Сравнивает.
        /// </summary>
        /// <returns>The compare.</returns>
        /// <param name="x">X.</param>
        /// <param name="y">Y.</param>
        public int Compare(OrderPOCO x, OrderPOCO y)
        {
            // A null x is ordered ahead of y.
            if (x == null)
                return -1;
            if (y == null)
                return 1;
            // Reversing y and x sorts orders by ExecutionDateTime from newest to oldest. Equal
            // times return 0.
            return y.ExecutionDateTime.CompareTo(x.ExecutionDateTime);
        }

        #endregion

        #region Instance initialization

        /// <summary>
        /// Private constructor, so use Instance instead of creating new comparers.
        /// </summary>
        private OrderComparer()
        {
        }

        /// <summary>
        /// Экземпляр сравнителя.
        /// </summary>
        /// <value>The instance.</value>
        public static IComparer<OrderPOCO> Instance { get; } = new OrderComparer();

        #endregion
    }
}
