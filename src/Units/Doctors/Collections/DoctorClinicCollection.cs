using MvvmCross.Core.ViewModels;
using System.Collections.Generic;
using System.Linq;
using welbeTra.Core.Common.Extensions;
using welbeTra.Core.Units.Clinics.DbView;
using welbeTra.Core.Units.Clinics.Models;

namespace welbeTra.Core.Units.Doctors.Collections
{
	/// <summary>
	/// A doctor's clinics, kept sorted by the comparer; changes run on the main thread under a lock.
	/// </summary>
	public class DoctorClinicCollection : MvxObservableCollection<ClinicViewPOCO>
	{
		readonly object _locker = new object();
		private readonly IComparer<ClinicViewPOCO> _comparare;

		public DoctorClinicCollection(IEnumerable<ClinicNameView> collection, IComparer<ClinicViewPOCO> comparable)
		{
			_comparare = comparable;
			HandleRange(collection);
		}

		/// <summary>
		/// Merges rows into the list: new ones are inserted in sort order, changed ones moved to their
		/// new place.
		/// </summary>
		public void HandleRange(IEnumerable<ClinicNameView> list)
		{
			InvokeOnMainThread(() =>
			{
				lock (_locker)
				{
					if (TryToInsertAll(list))
						return;

					foreach (var item in list)
					{
						var p = this.FirstOrDefault(x => x.Equals(item));

						if (p == null)
						{
							var poco = new ClinicViewPOCO(item);
							var index = this.BinarySearch(poco, _comparare);
							// A row whose sort key is already present is not added.
							if (index < 0 && ~index <= Count)
								Insert(~index, poco);
						}
						else if (p.NeedUpdate(item))
							FindAndInsertItem(p, item);
					}
				}
			});
		}

		/// <summary>
		/// On an empty list with more than one row, one sort and bulk add replaces per item insertion.
		/// </summary>
		bool TryToInsertAll(IEnumerable<ClinicNameView> list)
		{
			if (Count == 0 && list.Count() > 1)
			{
				SortAndInsertPOCO(list.Select(x => new ClinicViewPOCO(x)).ToList());
				return true;
			}

			return false;
		}

		/// <summary>
		/// Appends in sorted order; correct only when the list was empty beforehand.
		/// </summary>
		void SortAndInsertPOCO(List<ClinicViewPOCO> list)
		{
			list.Sort(_comparare);
			AddRange(list);
		}

		/// <summary>
		/// Replaces the old item with a fresh one from the row, placed by its new sort key.
		/// </summary>
		void FindAndInsertItem(ClinicViewPOCO foundItem, ClinicNameView view)
		{
			RemoveAt(IndexOf(foundItem));

			var poco = new ClinicViewPOCO(view);
			var newIndex = this.BinarySearch(poco, _comparare);
			if (newIndex < 0)
				Insert(~newIndex, poco);
		}
	}
}
