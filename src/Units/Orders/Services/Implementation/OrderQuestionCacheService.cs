/*
 * Reads the stored question entities of a single order through the shared data context's question
 * repository, with no caching or filtering of its own beyond matching the order id.
 */
using welbeTra.Core.Common.Database.Abstractions;
using welbeTra.Core.Units.Orders.Entities;
using welbeTra.Core.Units.Orders.Services.Abstractions;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace welbeTra.Core.Units.Orders.Services.Implementation
{
    internal class OrderQuestionCacheService : IOrderQuestionCacheService
    {
        private readonly IDataContextService _dataContextService;

        public OrderQuestionCacheService(IDataContextService dataContextService)
        {
            _dataContextService = dataContextService;
        }

        /// <summary>
        /// Returns only rows whose OrderId equals the given id exactly.
        /// </summary>
        public Task<List<OrderQuestionEntity>> GetOrderQuestions(string orderId)
        {
            return _dataContextService
                .OrdersQuestionsRepository
                .GetAll(x => x.OrderId == orderId);
        }
    }
}
