using System.Collections.Generic;
using welbeTra.Core.Common.Collections;
using welbeTra.Core.Units.Doctors.DbViews;
using welbeTra.Core.Units.Doctors.Models;

namespace welbeTra.Core.Units.Doctors.Collections
{
	/// <summary>
	/// Doctor list kept sorted by the given comparer; changes run on the main thread under one lock.
	/// </summary>
	public class DoctorCollection : SortedCollection<DoctorPOCO, DoctorView>
	{
		public DoctorCollection(IEnumerable<DoctorView> collection, IComparer<DoctorPOCO> comparable) : base(comparable)
		{
			HandleRange(collection);
		}

		protected override DoctorPOCO Create(DoctorView view) => new DoctorPOCO(view);

		protected override bool Matches(DoctorPOCO poco, DoctorView view) => poco.Equals(view);

		protected override bool NeedUpdate(DoctorPOCO poco, DoctorView view) => poco.NeedUpdate(view);

		protected override string IdOf(DoctorPOCO poco) => poco.Id;
	}
}
