using System.Collections.Generic;
using welbeTra.Core.Common.Collections;
using welbeTra.Core.Units.Clinics.DbView;
using welbeTra.Core.Units.Clinics.Models;

namespace welbeTra.Core.Units.Clinics.Collections
{
    /// <summary>
    /// Clinic list kept sorted by the given comparer; changes run on the main thread under one lock.
    /// </summary>
    public class ClinicCollection : SortedCollection<ClinicPOCO, ClinicView>
    {
        public ClinicCollection(IEnumerable<ClinicView> collection, IComparer<ClinicPOCO> comparable) : base(comparable)
        {
            HandleRange(collection);
        }

        protected override ClinicPOCO Create(ClinicView view) => new ClinicPOCO(view);

        protected override bool Matches(ClinicPOCO poco, ClinicView view) => poco.Equals(view);

        protected override bool NeedUpdate(ClinicPOCO poco, ClinicView view) => poco.NeedUpdate(view);

        protected override string IdOf(ClinicPOCO poco) => poco.Id;
    }
}
