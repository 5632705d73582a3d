/*
 * Orders clinic view objects by name through the single shared Instance. A null left item sorts
 * before the other item, and a null right item sorts after it.
 */
using System.Collections;
using System.Collections.Generic;
using welbeTra.Core.Units.Clinics.Models;

namespace welbeTra.Core.Units.Doctors.Comparers
{
	public class DoctorClinicComparer : IComparer<ClinicViewPOCO>
	{
		public static IComparer<ClinicViewPOCO> Instance { get; } = new DoctorClinicComparer();

		private DoctorClinicComparer()
		{
		}

		public int Compare(ClinicViewPOCO x, ClinicViewPOCO y)
		{
			if (x == null) return -1;
			if (y == null) return 1;

			// The comparison is ordinal and ignores case, so "abc" and "ABC" compare equal and
			// order follows character codes rather than culture.
			return string.Compare(x.Name, y.Name, System.StringComparison.OrdinalIgnoreCase);
		}
	}
}
