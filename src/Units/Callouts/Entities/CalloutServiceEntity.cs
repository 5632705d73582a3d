/*
 * Link row in CalloutServices tying one service to one callout. CalloutServiceMapper gives each
 * row a fresh GUID as Id, so repeated pairs stay separate rows.
 */
using welbeTra.Core.Common.Database.Models;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using welbeTra.Core.Units.Callouts.Models;

namespace welbeTra.Core.Units.Callouts.Entities
{
	[Table("CalloutServices")]
	public class CalloutServiceEntity : Entity
	{
		[Key]
		public string Id { get; set; }

		/// <summary>
		/// Callout identifier.
		/// </summary>
		public string CalloutId { get; set; }

		/// <summary>
		/// Service identifier.
		/// </summary>
		public string ServiceId { get; set; }
	}
}
