using System.Collections.Generic;
using welbeTra.Core.Common.Collections;
using welbeTra.Core.Units.Discounts.DbViews;
using welbeTra.Core.Units.Discounts.Models;

namespace welbeTra.Core.Units.Discounts.Collections
{
    /// <summary>
    /// Discount list kept sorted by the given comparer; changes run on the main thread under one lock.
    /// </summary>
    public class DiscountCollection : SortedCollection<DiscountPOCO, DiscountView>
    {
        public DiscountCollection(IEnumerable<DiscountView> collection, IComparer<DiscountPOCO> comparable) : base(comparable)
        {
            HandleRange(collection);
        }

        protected override DiscountPOCO Create(DiscountView view) => new DiscountPOCO(view);

        protected override bool Matches(DiscountPOCO poco, DiscountView view) => poco.Equals(view);

        protected override bool NeedUpdate(DiscountPOCO poco, DiscountView view) => poco.NeedUpdate(view);

        protected override string IdOf(DiscountPOCO poco) => poco.Id;
    }
}
