using System.Collections.Generic;
using welbeTra.Core.Common.Collections;
using welbeTra.Core.Units.Materials.DbViews;
using welbeTra.Core.Units.Materials.Models;

namespace welbeTra.Core.Units.Materials.Collections
{
	/// <summary>
	/// Material list kept sorted by the given comparer; changes run on the main thread under one lock.
	/// </summary>
	public class MaterialCollection : SortedCollection<MaterialPOCO, MaterialView>
	{
		/// <summary>
		/// Starts empty.
		/// </summary>
		public MaterialCollection(IComparer<MaterialPOCO> comparable) : base(comparable) { }

		public MaterialCollection(IEnumerable<MaterialView> collection, IComparer<MaterialPOCO> comparable) : base(comparable)
		{
			HandleRange(collection);
		}

		protected override MaterialPOCO Create(MaterialView view) => new MaterialPOCO(view);

		protected override bool Matches(MaterialPOCO poco, MaterialView view) => poco.Equals(view);

		protected override bool NeedUpdate(MaterialPOCO poco, MaterialView view) => poco.NeedUpdate(view);

		protected override string IdOf(MaterialPOCO poco) => poco.Id;
	}
}
