/*
 * Reaches the service-category resource through the private REST service. Each method wraps its
 * argument in a request object and posts it to resource "313" with a command name. The method
 * hands the caller the task from TryPostAsync as is, so the outcome arrives as a TryApiResult.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using welbeTra.Core.Units.Services.API.Abstractions;
using welbeTra.Core.Common.Network.Rest.RestApi.Abstractions;
using welbeTra.Core.Common.Models;
using welbeTra.Core.Units.Services.DTO;

namespace welbeTra.Core.Units.Services.API.Services
{
    //  Methods definitions for the service category resource manages specific calls to the APi related with this resource
    public class ServiceCategoriesApiService : IServiceCategoriesApiService
    {

        #region Fields

        /// <summary>
        /// This is the only dependency, and every request goes through it.
        /// </summary>
        private readonly IPrivateRestApiService _privateRestApiService;

        #endregion


        #region Constructor

        public ServiceCategoriesApiService(IPrivateRestApiService privateRestApiService)
        {
            _privateRestApiService = privateRestApiService;
        }

        #endregion

        #region Methods

        /// <summary>
        /// The timestamp is wrapped in GetUpdatedServiceCategoriesData, so the command receives it
        /// as its request body.
        /// </summary>
        public Task<TryApiResult<GetServiceCategoriesResponse>> GetUpdatedServiceCategories(long timestamp)
        {
            // Both methods share resource "313" and differ only in command name and request type.
            return _privateRestApiService.TryPostAsync<GetUpdatedServiceCategoriesData, GetServiceCategoriesResponse>(new GetUpdatedServiceCategoriesData(timestamp),
                313.ToString(), ServiceCategoriesApiCommand.GetUpdatedServiceCategories.Name);
        }


        /// <summary>
        /// The list of IDs is passed to GetServiceCategoriesData as is, and the response type
        /// matches the timestamp-based query.
        /// </summary>
        public Task<TryApiResult<GetServiceCategoriesResponse>> GetServiceCategories(List<string> serviceCategoryIds)
        {
            return _privateRestApiService.TryPostAsync<GetServiceCategoriesData, GetServiceCategoriesResponse>(new GetServiceCategoriesData(serviceCategoryIds),
                313.ToString(), ServiceCategoriesApiCommand.GetServiceCategories.Name);
        }

        #endregion
    }
}
