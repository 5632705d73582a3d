using System.Collections.Generic;
using welbeTra.Core.Common.Collections;
using welbeTra.Core.Units.Clinics.DbView;
using welbeTra.Core.Units.Clinics.Models;

namespace welbeTra.Core.Units.Doctors.Collections
{
	/// <summary>
	/// A doctor's clinics, kept sorted by the comparer; changes run on the main thread under a lock.
	/// </summary>
	public class DoctorClinicCollection : SortedCollection<ClinicViewPOCO, ClinicNameView>
	{
		public DoctorClinicCollection(IEnumerable<ClinicNameView> collection, IComparer<ClinicViewPOCO> comparable) : base(comparable)
		{
			HandleRange(collection);
		}

		protected override ClinicViewPOCO Create(ClinicNameView view) => new ClinicViewPOCO(view);

		protected override bool Matches(ClinicViewPOCO poco, ClinicNameView view) => poco.Equals(view);

		protected override bool NeedUpdate(ClinicViewPOCO poco, ClinicNameView view) => poco.NeedUpdate(view);

		protected override string IdOf(ClinicViewPOCO poco) => poco.Id;
	}
}
