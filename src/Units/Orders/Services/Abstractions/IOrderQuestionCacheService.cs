/*
 * Declares one async lookup returning the question entities for an order id.
 */
using welbeTra.Core.Units.Orders.Entities;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace welbeTra.Core.Units.Orders.Services.Abstractions
{
	public interface IOrderQuestionCacheService
	{
        Task<List<OrderQuestionEntity>> GetOrderQuestions(string orderId);
	}
}
