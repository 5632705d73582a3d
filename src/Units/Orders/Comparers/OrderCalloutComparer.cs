using System.Collections.Generic;
using welbeTra.Core.Units.Orders.Models;

namespace welbeTra.Core.Units.Orders.Comparers
{
    /// <summary>
    /// Компаратор выезда на заборку.
    /// </summary>
    public class OrderCalloutComparer : IComparer<OrderCalloutPOCO>
    {
        #region Public methods

        /// <summary>
        /// Сравнивает.
        /// </summary>
        /// <returns>The compare.</returns>
        /// <param name="x">X.</param>
        /// <param name="y">Y.</param>
        public int Compare(OrderCalloutPOCO x, OrderCalloutPOCO y)
        {
            // A null x sorts before anything else.
            if (x == null)
                return -1;
            if (y == null)
                return 1;
            // Operands are reversed to sort descending. For example, times 200 and 100 compare as
            // 100.CompareTo(200) = -1, so the newer x comes first.
            return y.ExecutionDateTime.CompareTo(x.ExecutionDateTime);
        }

        #endregion

        #region Instance initialization

        /// <summary>
        /// Private, so the shared Instance is the only comparer instance.
        /// </summary>
        private OrderCalloutComparer()
        {
        }

        /// <summary>
        /// Экземпляр компаратора.
        /// </summary>
        /// <value>The instance.</value>
        public static IComparer<OrderCalloutPOCO> Instance { get; } = new OrderCalloutComparer();

        #endregion
    }
}
