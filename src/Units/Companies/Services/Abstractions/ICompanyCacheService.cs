/*
 * Local company queries: all companies, the companies that match a set of ids, or a single company
 * by its id.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using welbeTra.Core.Units.Companies.Entities;

namespace welbeTra.Core.Units.Companies.Services.Abstractions
{
    public interface ICompanyCacheService
    {
        Task<List<CompanyEntity>> GetCompanies();
        Task<List<CompanyEntity>> GetCompaniesByIds(IEnumerable<string> companyIds);
        Task<CompanyEntity> GetCompany(string companyId);
    }
}
