/*
 * Sends company requests through the private REST service and returns the TryApiResult from
 * TryPostAsync. Each call posts a request body along with the company API type's numeric value as
 * text and the command's Name.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using welbeTra.Core.Common.Models;
using welbeTra.Core.Common.Network.Rest.RestApi.Abstractions;
using welbeTra.Core.Common.Network.Rest.Enums;
using welbeTra.Core.Units.Companies.DTO;

namespace welbeTra.Core.Units.Companies.API.Services
{
    public class CompaniesApiService : Abstractions.ICompaniesApiService
    {
        private readonly IPrivateRestApiService _privateRestApiService;

        public CompaniesApiService(IPrivateRestApiService privateRestApiService)
        {
            _privateRestApiService = privateRestApiService;
        }

        /// <summary>
        /// Asks for companies updated after the given stamp; the body also carries the default page
        /// size.
        /// </summary>
        public Task<TryApiResult<GetCompaniesResponse>> GetUpdatedCompanies(long updatedTimestamp)
        {
            return _privateRestApiService.TryPostAsync<GetUpdatedCompaniesData, GetCompaniesResponse>(
                new GetUpdatedCompaniesData(updatedTimestamp),
                ((int)ApiType.Company).ToString(),
                CompanyApiCommand.GetUpdatedCompanies.Name);
        }

        /// <summary>
        /// Asks for the companies whose ids are in the list.
        /// </summary>
        public Task<TryApiResult<GetCompaniesResponse>> GetCompanies(List<string> ids)
        {
            return _privateRestApiService.TryPostAsync<GetCompaniesData, GetCompaniesResponse>(
                new GetCompaniesData(ids),
                ((int)ApiType.Company).ToString(),
                CompanyApiCommand.GetCompanies.Name);
        }
    }
}
