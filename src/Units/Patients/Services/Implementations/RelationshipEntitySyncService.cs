/*
 * Serializes writes to the relationship table. Each method waits on the same one-slot
 * SemaphoreSlim before touching the repository and releases it in finally, so deletes and inserts
 * made through one instance run one at a time. Null or empty input skips the repository call but
 * still takes and releases the lock.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Linq;
using welbeTra.Core.Common.Database.Abstractions;
using welbeTra.Core.Units.Patients.Entities;
using welbeTra.Core.Units.Patients.Services.Abstractions;

namespace welbeTra.Core.Units.Patients.Services.Implementations
{
    internal class RelationshipEntitySyncService : IRelationshipEntitySyncService
    {
        private readonly IDataContextService _context;
        /// <summary>
        /// An initial count of 1 makes it a mutex that can be held across awaits; it is not
        /// reentrant, so a method here that called another method here would wait forever.
        /// </summary>
        private readonly SemaphoreSlim _blocker = new SemaphoreSlim(1);

        public RelationshipEntitySyncService(IDataContextService context)
        {
            _context = context;
        }

        /// <summary>
        /// Removes only rows this patient owns through PatientId and leaves rows in which it
        /// appears as PatientRelatedId; a null or empty id does nothing.
        /// </summary>
        public async Task DeleteOnlyMyRelationShips(string patientId)
        {
            await _blocker.WaitAsync();
            try
            {
                if (!string.IsNullOrEmpty(patientId))
                {
                    await _context.RelationshipRepository
                        .DeleteAsync(x => x.PatientId == patientId);
                }
            }
            finally
            {
                _blocker.Release();
            }
        }

        /// <summary>
        /// Removes every row in which any listed id is the owner or the related patient, so ids {a}
        /// remove both a→b and b→a.
        /// </summary>
        public async Task Delete(List<string> patientIds)
        {
            await _blocker.WaitAsync();
            try
            {
                if (patientIds?.Any() == true)
                {
                    await _context.RelationshipRepository
                        .DeleteAsync(x => patientIds.Contains(x.PatientId) || patientIds.Contains(x.PatientRelatedId));
                }
            }
            finally
            {
                _blocker.Release();
            }
        }

        /// <summary>
        /// Rows of owners absent from the new list stay untouched, and a null or empty list changes
        /// nothing.
        /// </summary>
        public async Task InsertRelationships(List<RelationshipEntity> relationshipEntities)
        {
            await _blocker.WaitAsync();
            try
            {
                if (relationshipEntities?.Count > 0)
                {
                    // Another writer's delete may have run before this insert (a local save and the
                    // server's push of the same patient), so the owners' rows are replaced here and
                    // the same ties are never stored twice.
                    var owners = relationshipEntities.Select(x => x.PatientId).Distinct().ToList();
                    await _context.RelationshipRepository
                        .DeleteAsync(x => owners.Contains(x.PatientId));
                    await _context.RelationshipRepository
                        .InsertAllAsync(relationshipEntities);
                }
            }
            finally
            {
                _blocker.Release();
            }
        }
    }
}
