/*
 * Declares async patient API calls: patients changed since a timestamp, patients by id list,
 * saving one patient, and finding a patient by phone number. Saving returns a TryOfflineApiResult,
 * while the other three return TryApiResult.
 */
using welbeTra.Core.Common.Models;
using welbeTra.Core.Units.Patients.DTO;
using welbeTra.Core.Units.Patients.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace welbeTra.Core.Units.Patients.API.Abstractions
{
    public interface IPatientsApiService
    {
        Task<TryApiResult<GetPatientsResponse>> GetUpdatedPatients(long updatedTimestamp);

        Task<TryApiResult<GetPatientsResponse>> GetPatients(List<string> patientIds);

        Task<TryOfflineApiResult<AddEditPatientResponse>> SavePatient(Patient patientData);

        Task<TryApiResult<FindPatientResponse>> FindPatientByPhone(string number);
    }
}
