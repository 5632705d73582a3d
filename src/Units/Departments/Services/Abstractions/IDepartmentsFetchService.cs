/*
 * Fetches department entities for a list of ids, with the list wrapped in a TryResult.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using welbeTra.Core.Common.Models;
using welbeTra.Core.Units.Departments.Entities;

namespace welbeTra.Core.Units.Departments.Services.Abstractions
{
    public interface IDepartmentsFetchService
    {
        Task<TryResult<List<DepartmentEntity>>> FetchDepartments(List<string> ids);
    }
}
