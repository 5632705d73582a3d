/*
 * Sends patient requests through IPrivateRestApiService. Each method wraps its arguments in a
 * request DTO and posts it with the same "301" argument, a command name from PatientsApiCommand
 * and an empty trailing string. Only SavePatient goes through the offline-capable post, so its
 * result type is TryOfflineApiResult; the three lookups return TryApiResult and take no offline
 * path here.
 */
using welbeTra.Core.Common.Models;
using welbeTra.Core.Common.Network.Rest.RestApi.Abstractions;
using welbeTra.Core.Units.Patients.API.Abstractions;
using welbeTra.Core.Units.Patients.DTO;
using welbeTra.Core.Units.Patients.Models;

using System.Collections.Generic;
using System.Threading.Tasks;

namespace welbeTra.Core.Units.Patients.API.Services
{
    public class PatientsApiService : IPatientsApiService
    {
        #region Private Fields

        private readonly IPrivateRestApiService _privateRestApiService;

        #endregion

        #region Constructors

        public PatientsApiService(IPrivateRestApiService privateRestApiService)
        {
            _privateRestApiService = privateRestApiService;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// The Patient model itself is the request body; the reply carries the server's "updated"
        /// value.
        /// </summary>
        public Task<TryOfflineApiResult<AddEditPatientResponse>> SavePatient(Patient patientData)
        {
            return _privateRestApiService.TryPostAsyncWithOffline<Patient, AddEditPatientResponse>(patientData, 301.ToString(),
                                                                                                        PatientsApiCommand.SavePatient.Name, "");
        }

        public Task<TryApiResult<FindPatientResponse>> FindPatientByPhone(string number)
        {
            // The phone number is passed through unchanged and serialized as "phone".
            FindPatientByPhoneData reqData = new FindPatientByPhoneData(number);
            return _privateRestApiService.TryPostAsync<FindPatientByPhoneData, FindPatientResponse>(reqData, 301.ToString(),
                                                                                                        PatientsApiCommand.FindPatientByPhone.Name, "");
        }

        public Task<TryApiResult<GetPatientsResponse>> GetPatients(List<string> patientIds)
        {
            // The caller's list is sent by reference, so changing it before serialization changes
            // what is sent.
            GetPatientsData reqData = new GetPatientsData(patientIds);
            return _privateRestApiService.TryPostAsync<GetPatientsData, GetPatientsResponse>(reqData, 301.ToString(),
                                                                                                PatientsApiCommand.GetPatients.Name, "");

        }

        /// <summary>
        /// GetUpdatedPatients and GetPatients share the GetPatientsResponse reply type.
        /// </summary>
        public Task<TryApiResult<GetPatientsResponse>> GetUpdatedPatients(long updatedTimestamp)
        {
            // The page size is not a parameter; the request object fills it from
            // AppSettings.DefaultPageSize.
            GetUpdatedPatientsData reqData = new GetUpdatedPatientsData(updatedTimestamp);
            return _privateRestApiService.TryPostAsync<GetUpdatedPatientsData, GetPatientsResponse>(reqData, 301.ToString(),
                                                                                                        PatientsApiCommand.GetUpdatedPatients.Name, "");
        }

        #endregion
    }
}
