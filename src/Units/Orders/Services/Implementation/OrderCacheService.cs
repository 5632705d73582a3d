/*
 * Reads orders from a local SQL database for screens that list, look up, search and total them.
 * Most reads run hand-written SELECT templates that join each order to its doctor, patient and
 * department names. Extra filters go into a template's {0} slot through string.Format, and the
 * values go in as ? parameters. The argument array must follow the order of the ? marks in the
 * final text. Single-order lookups by id or barcode go through the orders repository instead. The
 * current user's profile id is read at each call to limit results to that user's own orders.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using welbeTra.Core.Common.Database.Abstractions;
using welbeTra.Core.Helpers;
using welbeTra.Core.Common.Models;
using System.Linq.Expressions;
using welbeTra.Core.Units.Orders.DbViews;
using welbeTra.Core.Units.Orders.Entities;
using System.Linq;
using welbeTra.Core.Units.Orders.Services.Abstractions;
using welbeTra.Core.Units.Profile.Abstractions;
using welbeTra.Core.Common.Extensions;

namespace welbeTra.Core.Units.Orders.Services.Implementation
{
    internal class OrderCacheService : IOrderCacheService
    {
        private readonly IDataContextService _dataContextService;
		/// <summary>
		/// Read at call time rather than stored, so the "my orders" filters use whichever profile
		/// is current when the query runs.
		/// </summary>
		private readonly IProfileService _profileService;
		/// <summary>
		/// Takes two ? parameters, the start and end of an execution-time window, both inclusive.
		/// The joins are LEFT JOINs, so an order with no matching doctor, patient or department
		/// still comes back, with nulls in those name columns.
		/// </summary>
		readonly string ordersQuery = $@"SELECT ordere.Id as Id, 
                     ordere.Status as Status, 
                     ordere.CreationDateTime as CreationDateTime, 
                     ordere.Amount as Amount, 
                     ordere.WebCode as WebCode, 
                     ordere.Barcode as Barcode, 
                     ordere.PatientId as PatientId, 
                     ordere.DoctorId as DoctorId,
                     ordere.OrderType as OrderType,
                     ordere.RefundType as RefundType,
                     ordere.CreatorId as CreatorId,
                     ordere.ExecutionDateTime as ExecutionDateTime,
                     patient.LastName as PatientLastName,
                     patient.Name as PatientName,
                     patient.PaternalName as PatientPaternalName,
                     doctor.LastName as DoctorLastName,
                     doctor.Name as DoctorName,
                     doctor.PaternalName as DoctorPaternalName,
                     department.Name as DepartmentName
            FROM (SELECT * FROM Orders ORDER BY CreationDateTime DESC) ordere
            LEFT JOIN Doctors doctor ON (doctor.Id = ordere.DoctorId)
            LEFT JOIN Patients patient ON (patient.Id = ordere.PatientId)
            LEFT JOIN Departments department ON (department.Id = ordere.DepartmentId)
            WHERE ordere.ExecutionDateTime >= ? AND ordere.ExecutionDateTime <= ?";

        /// <summary>
        /// In a $@ string, {{0}} comes out as a literal {0}, which GetOrderCallouts later fills
        /// with string.Format. Callouts and Users are joined only so the extra filter can test
        /// users.ResponsibleCityId. Because CalloutOrders is LEFT JOINed, an order linked to two
        /// callouts yields two rows, and an unlinked order yields one row with a null CalloutId.
        /// </summary>
        readonly string orderCalloutsQuery = $@"SELECT ordere.Id as Id, 
                     ordere.Status as Status, 
                     ordere.CreationDateTime as CreationDateTime, 
                     ordere.Amount as Amount, 
                     ordere.WebCode as WebCode, 
                     ordere.Barcode as Barcode, 
                     ordere.PatientId as PatientId, 
                     ordere.DoctorId as DoctorId,
                     ordere.OrderType as OrderType,
                     ordere.RefundType as RefundType,
                     ordere.CreatorId as CreatorId,
                     ordere.ExecutionDateTime as ExecutionDateTime,
                     patient.LastName as PatientLastName,
                     patient.Name as PatientName,
                     patient.PaternalName as PatientPaternalName,
                     doctor.LastName as DoctorLastName,
                     doctor.Name as DoctorName,
                     doctor.PaternalName as DoctorPaternalName,
                     department.Name as DepartmentName,
					 calloutOrder.CalloutId as CalloutId
            FROM (SELECT * FROM Orders ORDER BY CreationDateTime DESC) ordere
            LEFT JOIN Doctors doctor ON (doctor.Id = ordere.DoctorId)
            LEFT JOIN Patients patient ON (patient.Id = ordere.PatientId)
            LEFT JOIN Departments department ON (department.Id = ordere.DepartmentId)
            LEFT JOIN CalloutOrders calloutOrder ON (calloutOrder.OrderId = ordere.Id)
            LEFT JOIN Callouts callout ON (callout.Id = calloutOrder.CalloutId)
			LEFT JOIN Users users ON (users.Id = callout.ResponsibleUserId)
            WHERE ordere.ExecutionDateTime >= ? AND ordere.ExecutionDateTime <= ? {{0}}";

        /// <summary>
        /// Same columns as ordersQuery, but it takes a single ? for the order id.
        /// </summary>
        readonly string orderQuery = $@"SELECT ordere.Id as Id, 
                     ordere.Status as Status, 
                     ordere.CreationDateTime as CreationDateTime, 
                     ordere.Amount as Amount, 
                     ordere.WebCode as WebCode, 
                     ordere.Barcode as Barcode, 
                     ordere.PatientId as PatientId, 
                     ordere.DoctorId as DoctorId,
                     ordere.OrderType as OrderType,
                     ordere.CreatorId as CreatorId,
                     ordere.RefundType as RefundType,
                     ordere.ExecutionDateTime as ExecutionDateTime,
                     patient.LastName as PatientLastName,
                     patient.Name as PatientName,
                     patient.PaternalName as PatientPaternalName,
                     doctor.LastName as DoctorLastName,
                     doctor.Name as DoctorName,
                     doctor.PaternalName as DoctorPaternalName,
                     department.Name as DepartmentName
            FROM (SELECT * FROM Orders ORDER BY CreationDateTime DESC) ordere
            LEFT JOIN Doctors doctor ON (doctor.Id = ordere.DoctorId)
            LEFT JOIN Patients patient ON (patient.Id = ordere.PatientId)
            LEFT JOIN Departments department ON (department.Id = ordere.DepartmentId)
            WHERE ordere.Id = ?";

        /// <summary>
        /// The {0} slot takes a comma-separated list of ? marks built by GetOrderViews, one mark
        /// for each requested id.
        /// </summary>
        readonly string OrderViewsQuery = $@"SELECT ordere.Id as Id, 
                     ordere.Status as Status, 
                     ordere.CreationDateTime as CreationDateTime, 
                     ordere.Amount as Amount, 
                     ordere.WebCode as WebCode, 
                     ordere.Barcode as Barcode, 
                     ordere.PatientId as PatientId, 
                     ordere.DoctorId as DoctorId,
                     ordere.OrderType as OrderType,
                     ordere.RefundType as RefundType,
                     ordere.ExecutionDateTime as ExecutionDateTime,
                     ordere.CreatorId as CreatorId,
                     patient.LastName as PatientLastName,
                     patient.Name as PatientName,
                     patient.PaternalName as PatientPaternalName,
                     doctor.LastName as DoctorLastName,
                     doctor.Name as DoctorName,
                     doctor.PaternalName as DoctorPaternalName,
                     department.Name as DepartmentName
            FROM (SELECT * FROM Orders ORDER BY CreationDateTime DESC) ordere
            LEFT JOIN Doctors doctor ON (doctor.Id = ordere.DoctorId)
            LEFT JOIN Patients patient ON (patient.Id = ordere.PatientId)
            LEFT JOIN Departments department ON (department.Id = ordere.DepartmentId)
            WHERE ordere.Id IN ({{0}})";

        /// <summary>
        /// The {0} slot takes the search condition built by SearchOrders. The last two ? marks bind
        /// LIMIT and OFFSET, so count and offset must be the last two arguments.
        /// </summary>
        readonly string searchOrdersQuery = $@"SELECT ordere.Id as Id, 
                     ordere.Status as Status, 
                     ordere.CreationDateTime as CreationDateTime, 
                     ordere.Amount as Amount, 
                     ordere.WebCode as WebCode, 
                     ordere.Barcode as Barcode, 
                     ordere.PatientId as PatientId, 
                     ordere.DoctorId as DoctorId,
                     ordere.OrderType as OrderType,
                     ordere.RefundType as RefundType,
                     ordere.ExecutionDateTime as ExecutionDateTime,
                     ordere.CreatorId as CreatorId,
                     patient.LastName as PatientLastName,
                     patient.Name as PatientName,
                     patient.PaternalName as PatientPaternalName,
                     doctor.LastName as DoctorLastName,
                     doctor.Name as DoctorName,
                     doctor.PaternalName as DoctorPaternalName,
                     department.Name as DepartmentName
            FROM (SELECT * FROM Orders ORDER BY CreationDateTime DESC) ordere
            LEFT JOIN Doctors doctor ON (doctor.Id = ordere.DoctorId)
            LEFT JOIN Patients patient ON (patient.Id = ordere.PatientId)
            LEFT JOIN Departments department ON (department.Id = ordere.DepartmentId)
            WHERE {{0}} LIMIT ? OFFSET ?";

        /// <summary>
        /// Search variant with the callout join chain. It adds CalloutId and lets
        /// SearchOrdersForCallout filter by department and by the responsible user's city.
        /// </summary>
        readonly string searchCalloutOrdersQuery = $@"SELECT ordere.Id as Id, 
                     ordere.Status as Status, 
                     ordere.CreationDateTime as CreationDateTime, 
                     ordere.Amount as Amount, 
                     ordere.WebCode as WebCode, 
                     ordere.Barcode as Barcode, 
                     ordere.PatientId as PatientId, 
                     ordere.DoctorId as DoctorId,
                     ordere.OrderType as OrderType,
                     ordere.RefundType as RefundType,
                     ordere.ExecutionDateTime as ExecutionDateTime,
                     ordere.CreatorId as CreatorId,
                     patient.LastName as PatientLastName,
                     patient.Name as PatientName,
                     patient.PaternalName as PatientPaternalName,
                     doctor.LastName as DoctorLastName,
                     doctor.Name as DoctorName,
                     doctor.PaternalName as DoctorPaternalName,
                     department.Name as DepartmentName,
calloutOrder.CalloutId as CalloutId
            FROM (SELECT * FROM Orders ORDER BY CreationDateTime DESC) ordere
            LEFT JOIN Doctors doctor ON (doctor.Id = ordere.DoctorId)
            LEFT JOIN Patients patient ON (patient.Id = ordere.PatientId)
LEFT JOIN CalloutOrders calloutOrder ON (calloutOrder.OrderId = ordere.Id)
            LEFT JOIN Departments department ON (department.Id = ordere.DepartmentId)
            LEFT JOIN Callouts callout ON (callout.Id = calloutOrder.CalloutId)
            LEFT JOIN Users users ON (users.Id = callout.ResponsibleUserId)
            WHERE {{0}} LIMIT ? OFFSET ?";

        /// <summary>
        /// Unlike the other templates, it takes no ? parameters; {0} and {1} get the window bounds
        /// pasted straight into the text. OrdersCount counts only orders whose OrderType is not 2
        /// and whose Status is above 1. The amount subqueries sum Payments joined to orders or
        /// refunds in the window without those two filters. Each per-type sum is order payments of
        /// that Type minus refund payments of the same Type, and IFNULL turns an empty sum into 0.
        /// </summary>
        readonly string TestroomFinancialInfoQuery = $@"SELECT
                  IFNULL(COUNT(ordere.Id),0) as OrdersCount,
                  IFNULL((SELECT SUM(payment.Amount) FROM Payments payment LEFT JOIN Orders ordere ON (ordere.PaymentId = payment.Id) WHERE ordere.ExecutionDateTime >= {{0}} AND ordere.ExecutionDateTime <= {{1}} ),0) as TotalOrdersAmount,
	              IFNULL((SELECT COUNT(orderrefund.Id) FROM OrderRefunds orderrefund WHERE orderrefund.CreationDate >= {{0}} AND orderrefund.CreationDate <= {{1}} ),0) as RefundsCount,
                  IFNULL((SELECT SUM(payment.Amount) FROM Payments payment LEFT JOIN OrderRefunds orderrefund ON (orderrefund.PaymentId = payment.Id) WHERE orderrefund.CreationDate >= {{0}} AND orderrefund.CreationDate <= {{1}} ),0) as TotalRefundsAmount,

	              
	              IFNULL((SELECT SUM(payment.Amount) FROM Payments payment LEFT JOIN Orders ordere ON (ordere.PaymentId = payment.Id) WHERE ordere.ExecutionDateTime >= {{0}} AND ordere.ExecutionDateTime <= {{1}} AND payment.Type = 0 ),0)
	              -IFNULL((SELECT SUM(payment.Amount) FROM Payments payment LEFT JOIN OrderRefunds orderrefund ON (orderrefund.PaymentId = payment.Id) WHERE orderrefund.CreationDate >= {{0}} AND orderrefund.CreationDate <= {{1}} AND payment.Type = 0 ),0) as CashPaySum,
	              
	              IFNULL((SELECT SUM(payment.Amount) FROM Payments payment LEFT JOIN Orders ordere ON (ordere.PaymentId = payment.Id) WHERE payment.Type = 1 AND ordere.ExecutionDateTime >= {{0}} AND ordere.ExecutionDateTime <= {{1}} AND payment.Type = 1 ),0)
	              -IFNULL((SELECT SUM(payment.Amount) FROM Payments payment LEFT JOIN OrderRefunds orderrefund ON (orderrefund.PaymentId = payment.Id) WHERE payment.Type = 1 AND orderrefund.CreationDate >= {{0}} AND orderrefund.CreationDate <= {{1}} AND payment.Type = 1),0) as CardPaySum,
				  
				  IFNULL((SELECT SUM(payment.Amount) FROM Payments payment LEFT JOIN Orders ordere ON (ordere.PaymentId = payment.Id) WHERE payment.Type <>1 AND ordere.ExecutionDateTime >= {{0}} AND ordere.ExecutionDateTime <= {{1}} AND payment.Type = 2),0)
	              -IFNULL((SELECT SUM(payment.Amount) FROM Payments payment LEFT JOIN OrderRefunds orderrefund ON (orderrefund.PaymentId = payment.Id) WHERE payment.Type <>1 AND orderrefund.CreationDate >= {{0}} AND orderrefund.CreationDate <= {{1}} AND payment.Type = 2),0) as BankPaySum
				  
				  FROM Orders ordere
		          WHERE ordere.ExecutionDateTime >= {{0}} AND ordere.ExecutionDateTime <= {{1}} 
				  AND ordere.OrderType <> 2
				  AND ordere.Status > 1
                ";

        /// <summary>
        /// Same totals as TestroomFinancialInfoQuery, limited to one creator through the quoted
        /// '{2}' literal. Refund rows join back to their order so that refunds can be filtered by
        /// the creator of the original order.
        /// </summary>
        readonly string MyOrdersTestroomFinancialInfoQuery = $@"SELECT
                  IFNULL(COUNT(ordere.Id),0) as OrdersCount,
                  IFNULL((SELECT SUM(payment.Amount) FROM Payments payment LEFT JOIN Orders ordere ON (ordere.PaymentId = payment.Id) WHERE ordere.ExecutionDateTime >= {{0}} AND ordere.ExecutionDateTime <= {{1}} AND ordere.CreatorId = '{{2}}' ),0) as TotalOrdersAmount,
	              IFNULL((SELECT COUNT(orderrefund.Id) FROM OrderRefunds orderrefund LEFT JOIN Orders ordere ON (ordere.Id = orderrefund.OrderId) WHERE orderrefund.CreationDate >= {{0}} AND orderrefund.CreationDate <= {{1}} AND ordere.CreatorId = '{{2}}' ),0) as RefundsCount,
                  IFNULL((SELECT SUM(payment.Amount) FROM Payments payment LEFT JOIN OrderRefunds orderrefund ON (orderrefund.PaymentId = payment.Id) LEFT JOIN Orders ordere ON (ordere.Id = orderrefund.OrderId) WHERE orderrefund.CreationDate >= {{0}} AND orderrefund.CreationDate <= {{1}} AND ordere.CreatorId = '{{2}}' ),0) as TotalRefundsAmount,

	              
	              IFNULL((SELECT SUM(payment.Amount) FROM Payments payment LEFT JOIN Orders ordere ON (ordere.PaymentId = payment.Id) WHERE ordere.ExecutionDateTime >= {{0}} AND ordere.ExecutionDateTime <= {{1}} AND payment.Type = 0 AND ordere.CreatorId = '{{2}}' ),0)
	              -IFNULL((SELECT SUM(payment.Amount) FROM Payments payment LEFT JOIN OrderRefunds orderrefund ON (orderrefund.PaymentId = payment.Id) LEFT JOIN Orders ordere ON (ordere.Id = orderrefund.OrderId) WHERE orderrefund.CreationDate >= {{0}} AND orderrefund.CreationDate <= {{1}} AND payment.Type = 0 AND ordere.CreatorId = '{{2}}' ),0) as CashPaySum,
	              
	              IFNULL((SELECT SUM(payment.Amount) FROM Payments payment LEFT JOIN Orders ordere ON (ordere.PaymentId = payment.Id) WHERE payment.Type = 1 AND ordere.ExecutionDateTime >= {{0}} AND ordere.ExecutionDateTime <= {{1}} AND payment.Type = 1 AND ordere.CreatorId = '{{2}}' ),0)
	              -IFNULL((SELECT SUM(payment.Amount) FROM Payments payment LEFT JOIN OrderRefunds orderrefund ON (orderrefund.PaymentId = payment.Id) LEFT JOIN Orders ordere ON (ordere.Id = orderrefund.OrderId) WHERE payment.Type = 1 AND orderrefund.CreationDate >= {{0}} AND orderrefund.CreationDate <= {{1}} AND payment.Type = 1 AND ordere.CreatorId = '{{2}}' ),0) as CardPaySum,
				  
				  IFNULL((SELECT SUM(payment.Amount) FROM Payments payment LEFT JOIN Orders ordere ON (ordere.PaymentId = payment.Id) WHERE payment.Type <>1 AND ordere.ExecutionDateTime >= {{0}} AND ordere.ExecutionDateTime <= {{1}} AND payment.Type = 2 AND ordere.CreatorId = '{{2}}' ),0)
	              -IFNULL((SELECT SUM(payment.Amount) FROM Payments payment LEFT JOIN OrderRefunds orderrefund ON (orderrefund.PaymentId = payment.Id) LEFT JOIN Orders ordere ON (ordere.Id = orderrefund.OrderId) WHERE payment.Type <>1 AND orderrefund.CreationDate >= {{0}} AND orderrefund.CreationDate <= {{1}} AND payment.Type = 2 AND ordere.CreatorId = '{{2}}' ),0) as BankPaySum
				  
				  FROM Orders ordere
		          WHERE ordere.ExecutionDateTime >= {{0}} AND ordere.ExecutionDateTime <= {{1}} 
				  AND ordere.OrderType <> 2
				  AND ordere.Status > 1
                  AND ordere.CreatorId = '{{2}}' 
                ";

        public OrderCacheService(IDataContextService dataContextService, IProfileService profileService)
        {
            _dataContextService = dataContextService;
			_profileService = profileService;
        }

        /// <summary>
        /// The window runs from selectedDate to exactly one day later, inclusive at both ends. For
        /// midnight on a given day, it covers that day plus the next midnight.
        /// </summary>
        public Task<List<OrderView>> GetOrders(DateTime selectedDate, bool isMyOrders)
        {
            var fromUtcTime = DateConvertor.DateTimeInUtcMilliseconds(selectedDate);
            var toUtcTime = DateConvertor.DateTimeInUtcMilliseconds(selectedDate.AddDays(1));
            if (!isMyOrders)
            {
                return _dataContextService.QueryWrapper.QueryAsync<OrderView>(ordersQuery, fromUtcTime, toUtcTime);
            }
            else
            {
                // Appending works because ordersQuery ends with its WHERE clause. The new ? comes
                // after the two range marks, matching the argument order below.
                var query = $"{ordersQuery} AND ordere.CreatorId = ? ";
                return _dataContextService.QueryWrapper.QueryAsync<OrderView>(query, fromUtcTime, toUtcTime, _profileService.Profile.Id);
            }
        }

		public async Task<List<OrderCalloutView>> GetOrderCallouts(DateTime selectedDate, string departmentId, string cityId = null)
		{
			// Returns an empty list without querying when departmentId is null or empty, because
			// every branch below filters on it.
			if (string.IsNullOrEmpty(departmentId)) return new List<OrderCalloutView>();
			var fromUtcTime = DateConvertor.DateTimeInUtcMilliseconds(selectedDate);
			var toUtcTime = DateConvertor.DateTimeInUtcMilliseconds(selectedDate.AddDays(1));
			var query = orderCalloutsQuery;
			object[] args;
		    if (!string.IsNullOrEmpty(cityId))
		    {
		        // Both branches add their conditions after the two range marks. The argument
		        // arrays therefore start with the two times and then list departmentId and cityId
		        // in the order of their ? marks.
		        query = string.Format(query, "AND department.Id = ? AND users.ResponsibleCityId = ?");
		        args = new object[] { fromUtcTime, toUtcTime, departmentId, cityId };
		    }
		    else
		    {
		        query = string.Format(query, "AND department.Id = ?");
		        args = new object[] { fromUtcTime, toUtcTime, departmentId };
		    }

			var result = await _dataContextService.QueryWrapper.QueryAsync<OrderCalloutView>(query, args);

		    return result;
		}

        public Task<OrderEntity> GetOrderByBarcode(long barcode)
        {
            return _dataContextService.OrdersRepository.Get(x =>
                x.Barcode == barcode);
        }

        /// <summary>
        /// Returns null through FirstOrDefault when no order has that id.
        /// </summary>
        public async Task<OrderView> GetOrderView(string orderId)
        {
            var resultList = await _dataContextService.QueryWrapper.QueryAsync<OrderView>(orderQuery, orderId);
            return resultList.FirstOrDefault();
        }

        /// <summary>
        /// The ids are materialised once, so the number of ? marks and the number of bound values
        /// come from the same list.
        /// </summary>
        public Task<List<OrderView>> GetOrderViews(IEnumerable<string> ids)
        {
			var idList = ids.ToList();
			// For ids a, b and c this gives "?,?,?", so the query reads IN (?,?,?) and binds the
			// three ids in that order.
			var idsString = string.Join(",", idList.Select(x => "?"));
            return _dataContextService.QueryWrapper.QueryAsync<OrderView>(string.Format(OrderViewsQuery, idsString), idList.Cast<object>().ToArray());
        }

        public Task<OrderEntity> GetOrder(string orderId)
        {
            return _dataContextService.OrdersRepository.Get(x =>
                x.Id == orderId);
        }

        /// <summary>
        /// Returns false when at least one order with this barcode has a Status at or above
        /// ProceededOrder. It returns true when there are no such orders, including when no order
        /// has this barcode at all.
        /// </summary>
        public async Task<bool> CheckIfBarcodeExist(long barcode)
        {
            var orders = await _dataContextService.OrdersRepository.GetAll(x => 
                x.Barcode == barcode);
            // The null and Any checks stop FirstOrDefault from being reached on a missing or empty
            // result.
            if (orders != null && orders.Any() && orders.FirstOrDefault(x => x.Status >= Models.OrderStatuses.ProceededOrder) != null) 
            {
                return false;
            }
            else 
            {
                return true;
            }
        }

        /// <summary>
        /// The window works as in GetOrders, but the bounds are formatted into the SQL text instead
        /// of being bound. The result is a single row of totals, or null if the query returns no
        /// row.
        /// </summary>
        public async Task<TestRoomFinancialInfoView> GetTestroomFinancialInfo(DateTime selectedDate, bool isMyOrders)
        {
            var fromUtcTime = DateConvertor.DateTimeInUtcMilliseconds(selectedDate);
            var toUtcTime = DateConvertor.DateTimeInUtcMilliseconds(selectedDate.AddDays(1));
            List<TestRoomFinancialInfoView> resultList;
            if (isMyOrders)
            {
				// Doubling each single quote keeps the id a single SQL string literal inside the
				// quoted '{2}'.
				var creatorId = _profileService.Profile.Id?.Replace("'", "''");
				resultList = await _dataContextService.QueryWrapper.QueryAsync<TestRoomFinancialInfoView>(string.Format(MyOrdersTestroomFinancialInfoQuery, fromUtcTime, toUtcTime, creatorId));
            }
            else
            {
                resultList = await _dataContextService.QueryWrapper.QueryAsync<TestRoomFinancialInfoView>(string.Format(TestroomFinancialInfoQuery, fromUtcTime, toUtcTime));
            }
            return resultList.FirstOrDefault();
        }
        
        /// <summary>
        /// Builds a WHERE clause from the search words, adds optional region, city and creator
        /// filters, and then binds LIMIT and OFFSET.
        /// </summary>
        public Task<List<OrderView>> SearchOrders(string query, int count, int offset, string regionId = null, string cityId = null, string creatorId = null)
        {
            // A null query is treated as empty text, so SearchWords can be called on it.
            if (query == null)
            {
                query = string.Empty;
            }

            var args = new List<object>();
            // Select is lazy, so the patterns are added to args only while string.Join walks the
            // words, once per word. Each word adds four patterns, matching the four ? marks in its
            // condition. For "ivan 123" there are two word groups joined by OR and eight pattern
            // arguments. A word matches the barcode, or any patient name part with case ignored.
            query = string.Join(" OR ", query.SearchWords()
                .Select(queryPart =>
                {
                    // The % signs on both sides make LIKE match the word anywhere in the field.
                    var pattern = $"%{queryPart}%";
                    args.Add(pattern);
                    args.Add(pattern);
                    args.Add(pattern);
                    args.Add(pattern);
                    return "ordere.Barcode LIKE ? OR UPPER(patient.LastName) LIKE UPPER(?) " +
                        "OR UPPER(patient.Name) LIKE UPPER(?) OR UPPER(patient.PaternalName) LIKE UPPER(?)";
                }));

            // The parentheses keep the OR chain together. Without them, the AND filters added
            // below would bind only to the last LIKE, since AND binds tighter than OR.
            query = $"({query})";

            if (!string.IsNullOrEmpty(regionId))
            {
                query += " AND department.RegionId = ?";
                args.Add(regionId);
            }

            if (!string.IsNullOrEmpty(cityId))
            {
                query += " AND department.CityId = ?";
                args.Add(cityId);
            }

			if (!string.IsNullOrEmpty(creatorId))
{
    query += " AND ordere.CreatorId = ?";
    args.Add(creatorId);
}

            // These come last because LIMIT ? OFFSET ? sit after the {0} slot in
            // searchOrdersQuery.
            args.Add(count);
            args.Add(offset);

            // The argument order is search patterns, then region, city and creator when given,
            // then count and offset. This matches the left-to-right order of the ? marks.
            return _dataContextService.QueryWrapper.QueryAsync<OrderView>(string.Format(searchOrdersQuery, query), args.ToArray());
        }

		/// <summary>
		/// Works like SearchOrders, but with the callout join chain and a department filter that is
		/// always present. Unlike GetOrderCallouts, an empty departmentId is not checked here and
		/// is bound as given.
		/// </summary>
		public async Task<List<OrderCalloutView>> SearchOrdersForCallout(string query, int count, int offset, string departmentId, string regionId = null, string cityId = null)
		{
			if (query == null)
			{
				query = string.Empty;
			}

			var args = new List<object>();
			// Each search word adds its four patterns to args while string.Join enumerates the
			// words, as in SearchOrders.
			var queryParts = query.SearchWords();
			var newQuery = string.Join(" OR ", queryParts
			    .Select(queryPart =>
			    {
			        var pattern = $"%{queryPart}%";
			        args.Add(pattern);
			        args.Add(pattern);
			        args.Add(pattern);
			        args.Add(pattern);
			        return "ordere.Barcode LIKE ? OR UPPER(patient.LastName) LIKE UPPER(?) " +
			            "OR UPPER(patient.Name) LIKE UPPER(?) OR UPPER(patient.PaternalName) LIKE UPPER(?)";
			    }));

			// Parenthesised so that the department, region and city conditions apply to the whole
			// OR group.
			newQuery = $"({newQuery})";

			if (!string.IsNullOrEmpty(regionId))
			{
				newQuery += " AND department.RegionId = ?";
				args.Add(regionId);
			}

			// With a city, the department filter also requires the callout's responsible user to
			// be assigned to that city. departmentId is added before cityId, in the order of their
			// ? marks.
			if (!string.IsNullOrEmpty(cityId))
			{
			    newQuery += " AND department.Id = ? AND users.ResponsibleCityId = ?";
			    args.Add(departmentId);
			    args.Add(cityId);
			}
			else
			{
			    newQuery += " AND department.Id = ?";
			    args.Add(departmentId);
			}

			// Bound last to fill the LIMIT and OFFSET marks at the end of
			// searchCalloutOrdersQuery.
			args.Add(count);
			args.Add(offset);

			var result = await _dataContextService.QueryWrapper.QueryAsync<OrderCalloutView>(string.Format(searchCalloutOrdersQuery, newQuery), args.ToArray());

			return result;
		}
    }
}
