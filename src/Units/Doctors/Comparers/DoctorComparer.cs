/*
 * Orders doctor items by FullName, ignoring case, through the single shared Instance. A null left
 * item sorts first.
 */
using System.Collections;
using System.Collections.Generic;
using welbeTra.Core.Units.Doctors.Models;

namespace welbeTra.Core.Units.Doctors.Comparers
{
	public class DoctorComparer : IComparer<DoctorPOCO>
	{
		public static IComparer<DoctorPOCO> Instance { get; } = new DoctorComparer();

		private DoctorComparer()
		{
		}

		public int Compare(DoctorPOCO x, DoctorPOCO y)
		{
			if (x == null) return -1;
			if (y == null) return 1;
			
			// FullName is "LastName Name PaternalName", so doctors sort by last name first.
			return string.Compare(x.FullName, y.FullName, System.StringComparison.OrdinalIgnoreCase);
		}
	}
}
