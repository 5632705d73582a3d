/*
 * Declares an async delete by a list of order ids and an upsert of order service entities
 * returning a list.
 */
using welbeTra.Core.Units.Orders.Entities;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace welbeTra.Core.Units.Orders.Services.Abstractions
{
	public interface IOrderServiceEntitySyncService
	{
		Task Delete(List<string> orderIds);

		Task<List<OrderServiceEntity>> InsertOrUpdate(List<OrderServiceEntity> orderServiceEntities);
	}
}
