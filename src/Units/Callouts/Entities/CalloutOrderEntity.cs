/*
 * Link row in CalloutOrders tying one order to one callout. Its Id is the callout id followed by
 * the order id, as CalloutOrderMapper builds it.
 */
using welbeTra.Core.Common.Database.Models;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace welbeTra.Core.Units.Callouts.Entities
{
    [Table("CalloutOrders")]
    public class CalloutOrderEntity : Entity
    {
        [Key]
        public string Id { get; set; }

        /// <summary>
        /// Callout identifier.
        /// </summary>
        public string CalloutId { get; set; }

        /// <summary>
        /// Order identifier.
        /// </summary>
        public string OrderId { get; set; }
    }
}
