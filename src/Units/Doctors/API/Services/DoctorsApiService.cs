/*
 * Wraps each doctor request in its data object and posts it through the injected private REST
 * service, handing back that service's task without awaiting it. All three calls pass the same
 * string built from 302, plus a command name taken from DoctorsApiCommand. Saving goes through the
 * offline-capable post, while both reads use the plain try-post.
 */
using welbeTra.Core.Common.Models;
using welbeTra.Core.Common.Network.Rest.RestApi.Abstractions;
using welbeTra.Core.Units.Doctors.API.Abstractions;
using welbeTra.Core.Units.Doctors.DTO;
using welbeTra.Core.Units.Doctors.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace welbeTra.Core.Units.Doctors.API.Services
{
    public class DoctorsApiService : IDoctorsApiService
    {
        #region Properties

        private readonly IPrivateRestApiService _privateRestApiService;

        #endregion

        #region Constructors

        public DoctorsApiService(IPrivateRestApiService privateRestApiService)
        {
            _privateRestApiService = privateRestApiService;
        }

        #endregion;

        #region Methods

        /// <summary>
        /// Sends the timestamp wrapped in GetUpdatedDoctorsData and shares GetDoctorsResponse as
        /// its reply type with GetDoctors.
        /// </summary>
        public Task<TryApiResult<GetDoctorsResponse>> GetUpdatedDoctors(long updatedTimestamp)
        {
            return _privateRestApiService.TryPostAsync<GetUpdatedDoctorsData, GetDoctorsResponse>(new GetUpdatedDoctorsData(updatedTimestamp),
                302.ToString(), DoctorsApiCommand.GetUpdatedDoctors.Name);
        }

        public Task<TryApiResult<GetDoctorsResponse>> GetDoctors(List<string> doctorIds)
        {
            return _privateRestApiService.TryPostAsync<GetDoctorsData, GetDoctorsResponse>(new GetDoctorsData(doctorIds),
                302.ToString(), DoctorsApiCommand.GetDoctors.Name);
        }

        /// <summary>
        /// The Doctor object itself is the request body, with no DTO wrapper.
        /// </summary>
        public Task<TryOfflineApiResult<AddEditDoctorResponse>> SaveDoctor(Doctor doctorData)
        {
            return _privateRestApiService.TryPostAsyncWithOffline<Doctor, AddEditDoctorResponse>(doctorData,
                302.ToString(), DoctorsApiCommand.SaveDoctor.Name);
        }

        #endregion
    }
}
