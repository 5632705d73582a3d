/*
 * Sends service requests through the private REST service. All five methods post to resource "310"
 * and differ only in request type, response type and command name. The query methods wrap a
 * timestamp or an ID list in a request object. AddService and EditService post the Service model
 * itself. Each returns the TryPostAsync task directly, so results come back wrapped in
 * TryApiResult.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using welbeTra.Core.Units.Services.API.Abstractions;
using welbeTra.Core.Common.Network.Rest.RestApi.Abstractions;
using welbeTra.Core.Common.Models;
using welbeTra.Core.Units.Services.DTO;
using welbeTra.Core.Units.Services.Models;

namespace welbeTra.Core.Units.Services.API.Services
{
    //  Methods definitions for the service resource manages specific calls to the APi related with this resource
    public class ServicesApiService : IServicesApiService
    {

        #region Fields

        /// <summary>
        /// This is the only dependency, and every request goes through it.
        /// </summary>
        private readonly IPrivateRestApiService _privateRestApiService;

        #endregion


        #region Constructor

        public ServicesApiService(IPrivateRestApiService privateRestApiService)
        {
            _privateRestApiService = privateRestApiService;
        }

        #endregion

        #region Methods

        public Task<TryApiResult<GetServicesResponse>> GetUpdatedServices(long timestamp)
        {
            return _privateRestApiService.TryPostAsync<GetUpdatedServicesData, GetServicesResponse>(new GetUpdatedServicesData(timestamp),
                310.ToString(), ServicesApiCommand.GetUpdatedServices.Name);
        }

        /// <summary>
        /// This method reuses the GetUpdatedServicesData request of GetUpdatedServices. Only the
        /// command name and the response type differ, so both send the same timestamp body.
        /// </summary>
        public Task<TryApiResult<GetUpdatedDepartmentServiceInfoResponse>> GetUpdatedDepartmentServiceInfo(long timestamp)
        {
            return _privateRestApiService.TryPostAsync<GetUpdatedServicesData, GetUpdatedDepartmentServiceInfoResponse>(new GetUpdatedServicesData(timestamp),
                310.ToString(), ServicesApiCommand.GetUpdateDepartmentServicesInfo.Name);
        }

        /// <summary>
        /// The ID list goes into GetServicesData, and the response type is the same
        /// GetServicesResponse that GetUpdatedServices uses.
        /// </summary>
        public Task<TryApiResult<GetServicesResponse>> GetServices(List<string> serviceIds)
        {
            return _privateRestApiService.TryPostAsync<GetServicesData, GetServicesResponse>(new GetServicesData(serviceIds),
                310.ToString(), ServicesApiCommand.GetServices.Name);
        }

        /// <summary>
        /// The Service object is posted directly with no separate request object.
        /// </summary>
        public Task<TryApiResult<AddEditServiceResponse>> AddService(Service serviceData)
        {
            return _privateRestApiService.TryPostAsync<Service, AddEditServiceResponse>(serviceData,
                310.ToString(), ServicesApiCommand.AddService.Name);
        }

        /// <summary>
        /// This call is identical to AddService apart from the command name, so the server tells a
        /// create from an edit by that name alone.
        /// </summary>
        public Task<TryApiResult<AddEditServiceResponse>> EditService(Service serviceData)
        {
            return _privateRestApiService.TryPostAsync<Service, AddEditServiceResponse>(serviceData,
                310.ToString(), ServicesApiCommand.EditService.Name);
        }


        #endregion
    }
}
