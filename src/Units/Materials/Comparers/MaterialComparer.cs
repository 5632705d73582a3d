/*
 * Orders MaterialPOCO items by Name using ordinal, case-insensitive comparison; the private
 * constructor leaves Instance as the one shared comparer.
 */
using System;
using System.Collections.Generic;
using welbeTra.Core.Units.Materials.Models;

namespace welbeTra.Core.Units.Materials.Comparers
{
	public class MaterialComparer : IComparer<MaterialPOCO>
	{
		public int Compare(MaterialPOCO x, MaterialPOCO y)
		{
			if (x == null)
				return -1;
			if (y == null)
				return 1;

			return String.Compare(x.Name, y.Name, StringComparison.OrdinalIgnoreCase);
		}
		
		public static IComparer<MaterialPOCO> Instance { get; } = new MaterialComparer();
		
		private MaterialComparer() { }
	}
}
