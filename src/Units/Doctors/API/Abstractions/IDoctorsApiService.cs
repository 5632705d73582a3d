/*
 * Remote doctor API: fetch doctors updated since a timestamp or by a list of ids, each wrapped in
 * TryApiResult. Saving one doctor returns a TryOfflineApiResult instead.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using welbeTra.Core.Common.Models;
using welbeTra.Core.Units.Doctors.DTO;
using welbeTra.Core.Units.Doctors.Models;

namespace welbeTra.Core.Units.Doctors.API.Abstractions
{
    public interface IDoctorsApiService
    {
        Task<TryApiResult<GetDoctorsResponse>> GetUpdatedDoctors(long updatedTimestamp);

        Task<TryApiResult<GetDoctorsResponse>> GetDoctors(List<string> ids);

        Task<TryOfflineApiResult<AddEditDoctorResponse>> SaveDoctor(Doctor doctorData);
    }
}
