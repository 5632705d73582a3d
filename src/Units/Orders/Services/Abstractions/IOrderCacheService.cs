/*
 * Declares asynchronous read operations over orders. It covers date-based lists and lookups by id,
 * id set or barcode. It also covers paged text search with optional region, city and creator
 * filters, a barcode existence check, a financial summary, and callout lists by date or by search
 * within a department. Every member returns a Task, and paged calls take a count followed by an
 * offset.
 */
using welbeTra.Core.Units.Orders.DbViews;
using welbeTra.Core.Units.Orders.Entities;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using welbeTra.Core.Common.Models;

namespace welbeTra.Core.Units.Orders.Services.Abstractions
{
	public interface IOrderCacheService
	{
        Task<List<OrderView>> GetOrders(DateTime selectedDate, bool isMyOrders);
        Task<OrderView> GetOrderView(string orderId);
        Task<List<OrderView>> GetOrderViews(IEnumerable<string> ids);
        Task<OrderEntity> GetOrder(string orderId);
        /// <summary>
        /// The regionId, cityId and creatorId filters default to null, so callers may omit any of
        /// them.
        /// </summary>
        Task<List<OrderView>> SearchOrders(string query, int count, int offset, string regionId = null, string cityId = null, string creatorId = null);
        Task<bool> CheckIfBarcodeExist(long barcode);
        Task<TestRoomFinancialInfoView> GetTestroomFinancialInfo(DateTime selectedDate, bool isMyOrders);
        Task<List<OrderCalloutView>> GetOrderCallouts(DateTime selectedDate, string departmentId, string cityId = null);
        Task<OrderEntity> GetOrderByBarcode(long barcode);
        Task<List<OrderCalloutView>> SearchOrdersForCallout(string query, int count, int offset, string departmentId, string regionId = null, string cityId = null);
	}
}
