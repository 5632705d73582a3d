/*
 * Declares an async delete keyed by a list of order ids and an upsert of order question entities
 * that returns a list.
 */
using welbeTra.Core.Units.Orders.Entities;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace welbeTra.Core.Units.Orders.Services.Abstractions
{
    public interface IOrderQuestionEntitySyncService
    {
		Task Delete(List<string> orderIds);

		Task<List<OrderQuestionEntity>> InsertOrUpdate(List<OrderQuestionEntity> orderQuestionEntities);
    }
}
