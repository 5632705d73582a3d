/*
 * Orders DepartmentPOCO items by Name, ordinal and ignoring case, through the single shared
 * Instance.
 */
using System;
using System.Collections.Generic;
using welbeTra.Core.Units.Departments.Models;

namespace welbeTra.Core.Units.Departments.Comparers
{
	public class DepartmentComparer : IComparer<DepartmentPOCO>
	{
		DepartmentComparer() { }

		public static IComparer<DepartmentPOCO> Instance { get; } = new DepartmentComparer();

		public int Compare(DepartmentPOCO x, DepartmentPOCO y)
		{
			// A null x sorts first; otherwise a null y sorts last.
			if (x == null) return -1;
			if (y == null) return 1;

			return string.Compare(x.Name, y.Name, StringComparison.OrdinalIgnoreCase);
		}
	}
}
