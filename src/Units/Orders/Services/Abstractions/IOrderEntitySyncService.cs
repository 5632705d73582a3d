/*
 * Declares an async delete by order ids and two upserts of order entities, each taking and
 * returning a list.
 */
using welbeTra.Core.Units.Orders.Entities;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace welbeTra.Core.Units.Orders.Services.Abstractions
{
	public interface IOrderEntitySyncService
	{
		Task Delete(List<string> orderIds);

		Task<List<OrderEntity>> InsertOrUpdate(List<OrderEntity> orderEntities);

        Task<List<OrderEntity>> InsertOrUpdateWithoutTime(List<OrderEntity> orderEntities);
	}
}
