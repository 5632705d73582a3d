/*
 * Bulk write contract for clinic entities: delete by a list of string ids, and two upserts that
 * each take and return a list of entities.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using welbeTra.Core.Units.Clinics.Entities;

namespace welbeTra.Core.Units.Clinics.Services.Abstractions
{
    public interface IClinicsEntitySyncService
    {
        Task Delete(List<string> patientIds);
        Task<List<ClinicEntity>> InsertOrUpdate(List<ClinicEntity> cliniEntities);
        Task<List<ClinicEntity>> InsertOrUpdateWithoutTime(List<ClinicEntity> clinicEntities);
    }
}
