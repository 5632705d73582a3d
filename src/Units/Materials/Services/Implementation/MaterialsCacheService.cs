/*
 * Reads materials from the local database, mostly as MaterialView rows that join each material
 * with its category name. Queries are SQL text with positional ? placeholders, and the argument
 * arrays passed alongside must follow the order in which the placeholders appear. Some templates
 * hold a {0} slot that is filled at run time with a generated IN list or WHERE clause. Materials
 * are sorted by Name with the UTF8CI collation in a subquery before the category join.
 */
namespace welbeTra.Core.Units.Materials.Services.Implementation
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using welbeTra.Core.Common.Database.Abstractions;
    using welbeTra.Core.Common.Extensions;
    using welbeTra.Core.Units.Materials.DbViews;
    using welbeTra.Core.Units.Materials.Entities;
    using welbeTra.Core.Units.Materials.Services.Abstractions;

    internal class MaterialsCacheService : IMaterialsCacheService
    {
        private readonly IDataContextService _dataContextService;

        public MaterialsCacheService(IDataContextService dataContextService)
        {
            _dataContextService = dataContextService;
        }

        /// <summary>
        /// Paged list of active materials only; the two placeholders take limit and then offset.
        /// </summary>
        private readonly string materialsQuery = @"SELECT 
                material.Id as Id, 
                material.Name as Name,
                material.Description as Description,
                material.Color as Color,
                material.Code as Code,
                category.Name as Category,
                material.IsActive as IsActive,
                category.Id as MaterialCategoryId
            FROM (SELECT * FROM Materials ORDER BY Name collate UTF8CI) material
            LEFT JOIN MaterialCategories category ON (category.Id = material.CategoryId)
			WHERE material.IsActive = 1
            LIMIT ? OFFSET ?";

        /// <summary>
        /// Single-material lookup; it has no IsActive filter, so inactive materials are returned as
        /// well.
        /// </summary>
        private readonly string materialQuery = @"SELECT 
                material.Id as Id, 
                material.Name as Name,
                material.Description as Description,
                material.Code as Code,
                material.Color as Color,
                category.Name as Category,
                material.IsActive as IsActive,
                category.Id as MaterialCategoryId
            FROM (SELECT * FROM Materials ORDER BY Name collate UTF8CI) material
            LEFT JOIN MaterialCategories category ON (category.Id = material.CategoryId)
            WHERE material.Id = ?";

        /// <summary>
        /// The {0} slot receives the generated filter from SearchMaterials and sits inside the
        /// innermost subquery, so filtering happens before sorting and paging.
        /// </summary>
        private readonly string searchMaterialsQuery     = @"SELECT 
                material.Id as Id, 
                material.Name as Name,
                material.Description as Description,
                material.Code as Code,
                material.Color as Color,
                category.Name as Category,
                material.IsActive as IsActive,
                category.Id as MaterialCategoryId
            FROM (SELECT * FROM (SELECT * FROM Materials where {0}) ORDER BY Name collate UTF8CI) material
            LEFT JOIN MaterialCategories category ON (category.Id = material.CategoryId)
            LIMIT ? OFFSET ?";

        /// <summary>
        /// {0} becomes one ? per service Id; the final ? takes the department Id.
        /// </summary>
        private readonly string MaterialsForSavedOrderQuery = @"SELECT
                material.Id as Id,
                material.Name as Name,
                material.Description as Description,
                material.Code as Code,
                material.Color as Color,
                material.IsActive as IsActive,
                materialdepartment.ServiceId as ServiceId
              FROM (SELECT * FROM Materials ORDER BY Name collate UTF8CI) material
              LEFT JOIN MaterialDepartmentService materialdepartment ON (materialdepartment.MaterialId = material.Id)
              WHERE materialdepartment.ServiceId IN ({0}) AND materialdepartment.DepartmentId = ?
             ";

        private readonly string OrderMaterialsQuery = @"SELECT
                material.Id as Id,
                material.Name as Name,
                material.Description as Description,
                material.Code as Code,
                material.Color as Color,
                material.IsActive as IsActive
            FROM Materials material
            WHERE material.Id IN ({0})";

        public Task<List<MaterialView>> GetMaterials(int limit, int offset)
        {
            return _dataContextService.QueryWrapper.QueryAsync<MaterialView>(materialsQuery, limit, offset);
        }

        public Task<List<MaterialEntity>> GetAllMaterials()
        {
            return _dataContextService.MaterialsRepository.GetAll();
        }

        public Task<MaterialEntity> GetMaterial(string materialId)
        {
            return _dataContextService.MaterialsRepository.Get(x => x.Id == materialId);
        }

        /// <summary>
        /// Returns null when no material has the given Id, because FirstOrDefault is applied to an
        /// empty list.
        /// </summary>
        public async Task<MaterialView> GetMaterialView(string materialId)
        {
            var materialView = (await _dataContextService.QueryWrapper.QueryAsync<MaterialView>(materialQuery, materialId)).FirstOrDefault();
            return materialView;
        }

        public Task<List<ServiceMaterialView>> GetMaterialsForSavedOrder(List<string> serviceIds, string departmentId)
        {
            // For serviceIds ["a","b"] this gives "?,?" and the parameters become
            // ["a","b",departmentId], matching the placeholder order in the query.
            var servicesString = string.Join(",", serviceIds.Select(x => "?"));
            var parameters = serviceIds.Cast<object>().ToList();
            parameters.Add(departmentId);
            return _dataContextService.QueryWrapper.QueryAsync<ServiceMaterialView>(string.Format(MaterialsForSavedOrderQuery, servicesString), parameters.ToArray());
        }

        public Task<List<MaterialView>> SearchMaterials(string query, int count, int offset, string materialCategoryId = null, bool? isActive = null)
        {
            query = query?? string.Empty;
            // Each space-separated word is OR'ed, so a name matching any single word is returned.
            // Consecutive spaces produce no empty parts.
            var queryParts = query.SearchWords();
            // For "red steel" this yields "UPPER(Name) LIKE ? OR UPPER(Name) LIKE ?" with
            // parameters "%RED%" and "%STEEL%"; both sides are uppercased, so matching ignores
            // case.
            var sqlQuery = string.Join(" OR ", queryParts.Select(queryPart => "UPPER(Name) LIKE ?"));
            var parameters = queryParts.Select(queryPart => (object)string.Format("%{0}%", queryPart.ToUpper())).ToList();
            // The OR group is wrapped in parentheses so that the AND conditions added below apply
            // to the whole group rather than only to its last term.
            sqlQuery = string.Format("({0})", sqlQuery);
            if (!string.IsNullOrEmpty(materialCategoryId))
            {
                sqlQuery += " AND CategoryId = ?";
                parameters.Add(materialCategoryId);
            }

            if (isActive.HasValue)
            {
                // IsActive is written into the SQL as a literal 1 or 0 instead of a placeholder,
                // so it adds nothing to the parameter list.
                sqlQuery += string.Format(" AND IsActive = {0}", isActive.Value? 1 : 0);
            }
            // The count and offset are appended last because LIMIT ? OFFSET ? are the final
            // placeholders. For example, with category "c1" the list becomes [word patterns...,
            // "c1", count, offset].
            parameters.Add(count);
            parameters.Add(offset);
            return _dataContextService.QueryWrapper.QueryAsync<MaterialView>(string.Format(searchMaterialsQuery, sqlQuery), parameters.ToArray());
        }
    }
}
