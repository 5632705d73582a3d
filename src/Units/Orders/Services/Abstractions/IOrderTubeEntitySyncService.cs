/*
 * Declares an async delete keyed by order ids and an upsert of order tube entities that returns a
 * list.
 */
using welbeTra.Core.Units.Orders.Entities;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace welbeTra.Core.Units.Orders.Services.Abstractions
{
	public interface IOrderTubeEntitySyncService
	{
        Task Delete(List<string> orderIds);

        Task<List<OrderTubeEntity>> InsertOrUpdate(List<OrderTubeEntity> orderTubesEntities);
	}
}
