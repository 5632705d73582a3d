/*
 * Row of the Callouts table keyed by Id, holding a callout's related ids, status, dates, money
 * totals, refund flag and Updated value. Links to orders and services live in separate
 * CalloutOrders and CalloutServices rows that point back through CalloutId.
 */
using System;
using welbeTra.Core.Common.Database.Models;
using welbeTra.Core.Units.Callouts.Enums;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using welbeTra.Core.Units.Callouts.Models;

namespace welbeTra.Core.Units.Callouts.Entities
{
	[Table("Callouts")]
	public class CalloutEntity : Entity
	{
		[Key]
		public string Id { get; set; }

		public string DepartmentId { get; set; }

		public string CreatorId { get; set; }

		public string ResponsibleUserId { get; set; }

		public string CityId { get; set; }

		public int CalloutExecutionTime { get; set; }

		public CalloutStatusEnum Status { get; set; }

		public DateTime? SheduledDateTime { get; set; }

		public DateTime? CreationDateTime { get; set; }

		public DateTime? ExecutionDateTime { get; set; }

		/// <summary>
		/// Only the address id is kept. CalloutMapper reads it from the model's Address and leaves
		/// it null when Address is null.
		/// </summary>
		public string AddressId { get; set; }

		public double OrdersTotalAmount { get; set; }

		public double ServicesTotalAmount { get; set; }

		public double TotalAmount { get; set; }

		public bool Refunded { get; set; }

		public long Updated { get; set; }
        public string CreatorFullName { get; set; }
    }
}
