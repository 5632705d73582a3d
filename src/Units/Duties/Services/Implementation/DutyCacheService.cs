/*
 * Reads duties from the local database and returns entities, or null when nothing matches. It uses
 * raw SQL through the query wrapper or a predicate through DutyRepository.
 */
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using welbeTra.Core.Common.Database.Abstractions;
using welbeTra.Core.Units.Duties.Entities;
using welbeTra.Core.Units.Duties.Services.Abstractions;

namespace welbeTra.Core.Units.Duties.Services.Implementation
{
    internal class DutyCacheService : IDutyCacheService
    {
        private readonly IDataContextService _dataContextService;
        private readonly string DutiesQuery = "SELECT* FROM Duties LIMIT ? OFFSET ?";
        private readonly string DutiesByDateQuery = "SELECT * FROM Duties WHERE DateStart >= ? AND DateStart < ?";

        private readonly string GetOpenedDutyQuery = $"SELECT * FROM Duties WHERE DateEnd = 0 AND DepartmentId = ?";

        public DutyCacheService(IDataContextService dataContextService)
        {
            _dataContextService = dataContextService;
        }

        /// <summary>
        /// The arguments go limit first and then offset, to match the placeholder order in
        /// DutiesQuery. For example, offset 40 with the default limit returns rows 41 to 60, in the
        /// table's unspecified order.
        /// </summary>
        public Task<List<DutyEntity>> GetDuties(int offset, int limit = 20)
        {
            return _dataContextService.QueryWrapper.QueryAsync<DutyEntity>(DutiesQuery, limit, offset);
        }

        public async Task<DutyEntity> GetDuty(string dutyId)
        {
            var taskSelect = _dataContextService.DutyRepository.GetAll(x => x.Id == dutyId);
            var sqlResult = await taskSelect;
            // Returns null when no row has the id, or when the query result itself is null.
            var duty = sqlResult?.FirstOrDefault();

            return duty;
        }

        public async Task<DutyEntity> GetOpenDuty(string departmentId)
        {
            var taskSelect = _dataContextService.QueryWrapper.QueryAsync<DutyEntity>(GetOpenedDutyQuery, departmentId);
            var sqlResult = await taskSelect;
            // An open duty is one whose DateEnd is still 0. If several rows match for the
            // department, only the first returned row is used.
            var duty = sqlResult?.FirstOrDefault();
            return duty;
        }
    }
}
