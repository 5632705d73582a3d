using System.Collections.Generic;
using System.Linq;
using welbeTra.Core.Common.Collections;
using welbeTra.Core.Units.Departments.DbViews;
using welbeTra.Core.Units.Departments.Models;

namespace welbeTra.Core.Units.Departments.Collections
{
    /// <summary>
    /// Department list kept sorted by the comparer; changes run on the main thread under one lock.
    /// </summary>
    public class DepartmentCollection : SortedCollection<DepartmentPOCO, DepartmentView>
    {
        public DepartmentCollection(IEnumerable<DepartmentPOCO> collection, IComparer<DepartmentPOCO> comparable) : base(comparable)
        {
            // Initial items are sorted once and appended, not inserted one by one.
            SortAndInsertPOCO(collection.ToList());
        }

        public DepartmentCollection(IEnumerable<DepartmentView> collection, IComparer<DepartmentPOCO> comparable) : base(comparable)
        {
            HandleRange(collection);
        }

        protected override DepartmentPOCO Create(DepartmentView view) => new DepartmentPOCO(view);

        protected override bool Matches(DepartmentPOCO poco, DepartmentView view) => poco.Equals(view);

        protected override bool NeedUpdate(DepartmentPOCO poco, DepartmentView view) => poco.NeedUpdate(view);

        protected override string IdOf(DepartmentPOCO poco) => poco.Id;
    }
}
