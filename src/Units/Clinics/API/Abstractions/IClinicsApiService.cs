/*
 * Remote clinic API: fetch clinics updated since a timestamp or by a list of ids, each wrapped in
 * TryApiResult. Saving one clinic returns a TryOfflineApiResult instead.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using welbeTra.Core.Common.Models;
using welbeTra.Core.Units.Clinics.DTO;
using welbeTra.Core.Units.Clinics.Models;

namespace welbeTra.Core.Units.Clinics.API.Abstractions
{
    public interface IClinicsApiService
    {
        Task<TryApiResult<GetClinicsResponse>> GetUpdatedClinics(long updatedTimestamp);

        Task<TryApiResult<GetClinicsResponse>> GetClinics(List<string> ids);

        Task<TryOfflineApiResult<AddEditClinicResponse>> SaveClinic(Clinic clinicData);
    }
}
