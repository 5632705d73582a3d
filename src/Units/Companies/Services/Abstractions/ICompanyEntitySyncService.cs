/*
 * Bulk write contract for company entities: delete by a list of company ids, and two upserts that
 * each take and return a list of entities.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using welbeTra.Core.Units.Companies.Entities;

namespace welbeTra.Core.Units.Companies.Services.Abstractions
{
    public interface ICompanyEntitySyncService
    {
        Task Delete(List<string> companyIds);
        Task<List<CompanyEntity>> InsertOrUpdate(List<CompanyEntity> companyEntities);
        Task<List<CompanyEntity>> InsertOrUpdateWithoutTime(List<CompanyEntity> companyEntities);
    }
}
