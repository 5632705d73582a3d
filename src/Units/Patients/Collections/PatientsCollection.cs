/*
 * An observable list of PatientPOCO kept sorted by the comparer given to the constructor. Changes
 * are queued to the main thread through InvokeOnMainThread and run under _locker. Search takes the
 * same lock and returns a copied list, so readers on other threads can filter while the list
 * changes. HandleRange merges incoming entities: into an empty list it bulk-loads them; otherwise
 * it inserts new patients at their sorted position and replaces stale ones.
 */
using MvvmCross.Core.ViewModels;

using welbeTra.Core.Common.Extensions;
using welbeTra.Core.Units.Patients.Entities;
using welbeTra.Core.Units.Patients.Models;

using System;
using System.Collections.Generic;
using System.Linq;

namespace welbeTra.Core.Units.Patients.Collections
{
    public class PatientsCollection : MvxObservableCollection<PatientPOCO>
    {
        #region Private Properties

        /// <summary>
        /// Guards every read and write of the list, including Search called off the main thread.
        /// </summary>
        private readonly object _locker = new object();
        /// <summary>
        /// Sets the order that the bulk sort and every binary-search insert depend on. Items placed
        /// any other way break the sorted order that the searches need.
        /// </summary>
        private readonly IComparer<PatientPOCO> _comparare;

        #endregion


        #region Constructor

        /// <summary>
        /// Delegates with an empty entity list, so HandleRange adds nothing and the collection
        /// starts empty.
        /// </summary>
        public PatientsCollection(IComparer<PatientPOCO> comparable)
            : this(new List<PatientEntity>(), comparable)
        {

        }

        public PatientsCollection(IEnumerable<PatientPOCO> collection, IComparer<PatientPOCO> comparable)
        {
            _comparare = comparable;
            // This overload sorts and adds directly on the calling thread, not through
            // InvokeOnMainThread.
            SortAndInsertPOCO(collection.ToList());
        }

        public PatientsCollection(IEnumerable<PatientEntity> collection, IComparer<PatientPOCO> comparable)
        {
            _comparare = comparable;
            HandleRange(collection);
        }

        #endregion

        #region Public Methods

        public void HandleRange(IEnumerable<PatientEntity> list)
        {
            InvokeOnMainThread(() =>
            {
                lock(_locker)
                {
                    // The bulk path applies only to an empty list receiving more than one entity.
                    // A single entity goes through the per-item loop below.
                    if(TryToInsertAll(list)) return;

                    foreach(var patient in list)
                    {
                        // Existing items are found by Equals against the entity, a linear scan per
                        // incoming patient.
                        var p = this.FirstOrDefault(x => x.Equals(patient));
                        if(p == null)
                        {
                            var pp = new PatientPOCO(patient);
                            // The code treats a negative result as the complement of the insertion
                            // point; for example, -3 means index 2.
                            var index = this.BinarySearch(pp, _comparare);
                            // A patient whose sort key equals one already listed is inserted beside
                            // it, because BinarySearch returns the complement of the match's index.
                            if(index < 0 && ~index <= this.Count)
                            {
                                Insert(~index, pp);
                            }
                        }
                        else if(p.NeedUpdate(patient))
                            FindAndInsertItem(p, patient);
                    }
                }
            });
        }

        public IEnumerable<PatientPOCO> Search(Func<PatientPOCO, bool> predicate)
        {
            lock(_locker)
            {
                // ToList copies the matches while the lock is held, so the caller never enumerates
                // the live list.
                return this.Where(predicate).ToList();
            }
        }

        /// <summary>
        /// Moves an item whose sort fields changed back into order. Items not in the list are
        /// ignored.
        /// </summary>
        public void RefreshItem(PatientPOCO obj)
        {
            InvokeOnMainThread(() =>
            {
                lock(_locker)
                {
                    var itemIndex = this.IndexOf(obj);
                    if(itemIndex == -1)
                        return;
                    // The item is taken out before searching, so it cannot match itself.
                    Remove(obj);
                    int index = this.BinarySearch(obj, _comparare);
                    // If another item has the same key the refreshed item is put back beside it.
                    if(index < 0)
                        Insert(~index, obj);
                }
            });
        }

        public void Remove(IEnumerable<string> ids)
        {
            InvokeOnMainThread(() =>
            {
                lock(_locker)
                {
                    // Ids not present are skipped silently.
                    foreach(var id in ids)
                    {
                        var obj = this.FirstOrDefault(x => x.Id == id);
                        if(obj != null)
                            Remove(obj);
                    }
                }
            });
        }

        /// <summary>
        /// Hides the base Clear, so only calls made through a PatientsCollection reference are
        /// marshalled and locked.
        /// </summary>
        public new void Clear()
        {
            InvokeOnMainThread(() =>
            {
                lock(_locker)
                {
                    base.Clear();
                }
            });
        }

        #endregion

        #region Private Methods

        private bool TryToInsertAll(IEnumerable<PatientEntity> list)
        {
            // list.Count() enumerates the input once, and the caller enumerates it again
            // afterwards.
            if(this.Count == 0 && list.Count() > 1)
            {
                SortAndInsertPOCO(list.Select(x => new PatientPOCO(x)).ToList());
                return true;
            }

            return false;
        }

        private void SortAndInsertPOCO(List<PatientPOCO> list)
        {
            list.Sort(_comparare);
            AddRange(list);
        }

        /// <summary>
        /// Runs inside HandleRange's lock. It swaps the old item for a fresh PatientPOCO built from
        /// the entity, at its sorted position.
        /// </summary>
        private void FindAndInsertItem(PatientPOCO foundItem, PatientEntity patient)
        {
            var index = IndexOf(foundItem);
            RemoveAt(index);
            var newPatient = new PatientPOCO(patient);
            int newIndex = this.BinarySearch(newPatient, _comparare);
            // As in RefreshItem, the new item goes beside an equal sort key already present.
            if(newIndex < 0)
                Insert(~newIndex, newPatient);
        }

        #endregion
    }
}
