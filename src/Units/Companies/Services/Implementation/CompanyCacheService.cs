/*
 * Reads company records through the injected data context service and sorts list results by
 * company name. Single and full lookups go through the companies repository. Lookups by many ids
 * run a parameterized SQL IN query through the query wrapper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using welbeTra.Core.Common.Database.Abstractions;
using welbeTra.Core.Units.Companies.Entities;
using welbeTra.Core.Units.Companies.Services.Abstractions;

namespace welbeTra.Core.Units.Companies.Services.Implementation
{
    internal class CompanyCacheService : ICompanyCacheService
    {
        private readonly IDataContextService _dataContextService;
        private readonly string GetCompaniesByIdsQuery = "SELECT * FROM `Companies` WHERE `Id` IN({0})";

        public CompanyCacheService(IDataContextService dataContextService)
        {
            _dataContextService = dataContextService;
        }

        public async Task<List<CompanyEntity>> GetCompanies()
        {
            var list = await _dataContextService.CompaniesRepository.GetAll();

            return list.OrderBy(x => x.Name).ToList();
        }

        public async Task<CompanyEntity> GetCompany(string companyId)
        {
            var list = await _dataContextService.CompaniesRepository.GetAll(x => x.Id == companyId);

            // Yields the type's default value when no company has the given id.
            return list.FirstOrDefault();
        }

        public async Task<List<CompanyEntity>> GetCompaniesByIds(IEnumerable<string> companyIds)
        {
            var result = new List<CompanyEntity>();
            // An empty id sequence returns an empty list without querying, since an IN clause with
            // no values is not valid SQL.
            if (companyIds.Any())
            {
                // Builds one "?" placeholder per id, so three ids give "?,?,?".
                var companyStringIds = string.Join(",", companyIds.Select(x => "?"));

                string sqlQuery = string.Format(GetCompaniesByIdsQuery, companyStringIds);
                // The ids are passed as parameters, matched to the placeholders in order.
                result = await _dataContextService.QueryWrapper.QueryAsync<CompanyEntity>(sqlQuery, companyIds.Cast<object>().ToArray());
                return result.OrderBy(x => x.Name).ToList();
            }
            return result;
        }
    }
}
