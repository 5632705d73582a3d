/*
 * Read-only remote company API: fetch companies updated since a long timestamp, or by a list of
 * ids.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using welbeTra.Core.Common.Models;
using welbeTra.Core.Units.Companies.DTO;

namespace welbeTra.Core.Units.Companies.API.Abstractions
{
    public interface ICompaniesApiService
    {
        Task<TryApiResult<GetCompaniesResponse>> GetUpdatedCompanies(long updatedTimestamp);

        Task<TryApiResult<GetCompaniesResponse>> GetCompanies(List<string> ids);
    }
}
