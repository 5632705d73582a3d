/*
 * Keeps the stored links between doctors and clinics in step, working through the data context's
 * clinic-link repository. Every public method first awaits one single-slot semaphore held by the
 * instance and releases it in a finally block, so calls on the same instance run one at a time.
 * The list insert replaces all links of the listed doctors, while the single insert adds a link
 * only when that doctor-clinic pair is not yet stored. The two deletes remove links either by
 * doctor ids or by one doctor-clinic pair, and null or empty input leaves storage untouched.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using welbeTra.Core.Common.Database.Abstractions;
using welbeTra.Core.Units.Doctors.Entities;
using welbeTra.Core.Units.Doctors.Services.Abstractions;

namespace welbeTra.Core.Units.Doctors.Services.Implementation
{
    internal class DoctorClinicsEntitySyncService : IDoctorClinicsEntitySyncService
    {
        private readonly IDataContextService _context;
        /// <summary>
        /// An initial count of 1 makes this an async lock. WaitAsync is called without a timeout or
        /// cancellation, so if the lock were not released in finally, one failed repository call
        /// would leave every later call on this instance waiting forever.
        /// </summary>
        private readonly SemaphoreSlim _blocker = new SemaphoreSlim(1);

        public DoctorClinicsEntitySyncService(IDataContextService context)
        {
            _context = context;
        }

        /// <summary>
        /// Writes the whole list in place of the listed doctors' stored links. Returns the same
        /// items, or an empty list when the input is null or empty.
        /// </summary>
        public async Task<List<DoctorClinicEntity>> Insert(List<DoctorClinicEntity> doctorClinicEntities)
        {
            List<DoctorClinicEntity> resultDoctorClinicEntities;

            await _blocker.WaitAsync();
            try
            {
                resultDoctorClinicEntities = new List<DoctorClinicEntity>();

                if (doctorClinicEntities != null && doctorClinicEntities.Any())
                {
                    // A local save and the server's push of the same doctor may interleave their
                    // delete and insert, so the doctors' links are replaced here, never doubled.
                    var doctorIds = doctorClinicEntities.Select(x => x.DoctorId).Distinct().ToList();
                    // The delete must run before the insert, or it would also remove the rows just
                    // written. Example: links for doctors A, A, B give ids [A, B], so all stored A
                    // and B links go and the three new rows are added.
                    await _context.DoctorClinicsRepository.DeleteAsync(x => doctorIds.Contains(x.DoctorId)).ConfigureAwait(false);
                    await _context.DoctorClinicsRepository.InsertAllAsync(doctorClinicEntities).ConfigureAwait(false);
                    // The result holds the caller's own item objects.
                    resultDoctorClinicEntities.AddRange(doctorClinicEntities);
                }
            }
            finally
            {
                _blocker.Release();
            }

            return resultDoctorClinicEntities;
        }

        public async Task Insert(DoctorClinicEntity doctorClinicEntity)
        {
            await _blocker.WaitAsync();
            try
            {
                if (doctorClinicEntity != null)
                {
                    // The Id is set on the caller's object before the lookup, so the caller sees a
                    // new Id even when a matching pair already exists and nothing is written.
                    if(string.IsNullOrEmpty(doctorClinicEntity.Id))
                    {
                        doctorClinicEntity.Id = Guid.NewGuid().ToString();
                    }

                    // The match uses doctor and clinic only. An existing row is kept as it is,
                    // even if its Id or other fields differ from the incoming item.
                    DoctorClinicEntity existingDoctorClinicEntity = await _context.DoctorClinicsRepository.Get(x => x.DoctorId == doctorClinicEntity.DoctorId && x.ClinicId == doctorClinicEntity.ClinicId);
                    if (existingDoctorClinicEntity == null)
                    {
                        await _context.DoctorClinicsRepository.InsertOrReplaceAsync(doctorClinicEntity).ConfigureAwait(false);
                    }
                }
            }
            finally
            {
                _blocker.Release();
            }
        }

        public async Task Delete(List<string> doctorIds)
        {
            await _blocker.WaitAsync();
            try
            {
                // Both a null list and an empty list skip the delete.
                if (doctorIds != null && doctorIds.Any())
                {
                    await _context.DoctorClinicsRepository.DeleteAsync(x => doctorIds.Contains(x.DoctorId));
                }
            }
            finally
            {
                _blocker.Release();
            }
        }

        public async Task Delete(string doctorId, string clinicId)
        {
            await _blocker.WaitAsync();
            try
            {
                // If either id is null or empty, nothing is deleted.
                if (!string.IsNullOrEmpty(doctorId) && !string.IsNullOrEmpty(clinicId))
                {
                    await _context.DoctorClinicsRepository.DeleteAsync(x => x.DoctorId == doctorId && x.ClinicId == clinicId);
                }
            }
            finally
            {
                _blocker.Release();
            }
        }
    }
}
