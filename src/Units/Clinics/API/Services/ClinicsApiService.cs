/*
 * Sends clinic requests to a private REST API as POSTs tagged with one fixed application code and
 * a per-command name, and returns the REST service's try-style result task without awaiting it.
 * Saving uses the offline-capable post, while both reads use the plain post.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using welbeTra.Core.Common.Models;
using welbeTra.Core.Common.Network.Rest.RestApi.Abstractions;
using welbeTra.Core.Units.Clinics.API.Abstractions;
using welbeTra.Core.Units.Clinics.DTO;
using welbeTra.Core.Units.Clinics.Models;

namespace welbeTra.Core.Units.Clinics.API.Services
{
    public class ClinicsApiService : IClinicsApiService
    {
        /// <summary>
        /// Converted to a string on each call and shared by all three commands.
        /// </summary>
        private const int ApplicationCode = 303;

        private readonly IPrivateRestApiService _privateRestApiService;

        public ClinicsApiService(IPrivateRestApiService privateRestApiService)
        {
            _privateRestApiService = privateRestApiService;
        }

        public Task<TryOfflineApiResult<AddEditClinicResponse>> SaveClinic(Clinic clinicData)
        {
            // The only call using the offline variant, so its result type is TryOfflineApiResult.
            return _privateRestApiService.TryPostAsyncWithOffline<Clinic, AddEditClinicResponse>(clinicData, ApplicationCode.ToString(), ClinicsApiCommand.SaveClinic.Name);
        }

        public Task<TryApiResult<GetClinicsResponse>> GetClinics(List<string> ids)
        {
            return _privateRestApiService.TryPostAsync<GetClinicsData, GetClinicsResponse>(new GetClinicsData(ids), ApplicationCode.ToString(), ClinicsApiCommand.GetClinics.Name);
        }

        public Task<TryApiResult<GetClinicsResponse>> GetUpdatedClinics(long updatedTimestamp)
        {
            // Returns the same response type as GetClinics.
            return _privateRestApiService.TryPostAsync<GetUpdatedClinicsData, GetClinicsResponse>(new GetUpdatedClinicsData(updatedTimestamp), ApplicationCode.ToString(), ClinicsApiCommand.GetUpdatedClinics.Name);
        }
    }
}
