/*
 * Extension methods that convert order refund models into OrderRefundEntity rows for storage. A
 * null model maps to null. The list version never returns null and leaves out entries that map to
 * null. Callout refunds map onto the same entity type.
 */
using System.Collections.Generic;
using System.Linq;
using welbeTra.Core.Units.OrderRefunds.Entities;
using welbeTra.Core.Units.OrderRefunds.Models;
using Newtonsoft.Json;

namespace welbeTra.Core.Units.OrderRefunds.Mappers
{
    public static class OrderRefundMapper
    {
        public static OrderRefundEntity ToEntity(this OrderRefund orderRefund)
        {
            if (orderRefund == null)
                return null;

            return new OrderRefundEntity
            {
                Id = orderRefund.Id,
                Amount = orderRefund.Amount,
                CreationDate = orderRefund.CreationDate,
                CreatorId = orderRefund.CreatorId,
                OrderId = orderRefund.OrderId,
                PaymentId = orderRefund.PaymentId,
                Updated = orderRefund.Updated,
                Comment = orderRefund.Comment
            };
        }

        public static List<OrderRefundEntity> ToEntities(this IEnumerable<OrderRefund> orderRefunds)
        {
            var result = new List<OrderRefundEntity>();

            // A null or empty input gives an empty list, so callers can pass the result straight
            // to a bulk insert.
            if (orderRefunds == null || !orderRefunds.Any())
                return result;

            // ToEntity returns null only for a null element, so this filter drops null elements
            // from the input; for example, three refunds with one null give two entities.
            result.AddRange(orderRefunds.Select(x => x.ToEntity()).Where(x => x != null));
            return result;
        }

        public static OrderRefundEntity FromCalloutOrderRefundToEntity(this CalloutOrderRefund orderRefund)
        {
            if (orderRefund == null)
                return null;

            // CalloutOrderRefund has no payment id, so PaymentId is stored as null; its CashboxId
            // and OrderRefundServices are not kept in the entity.
            return new OrderRefundEntity
            {
                Id = orderRefund.Id,
                Amount = orderRefund.Amount,
                Comment = orderRefund.Comment,
                CreationDate = orderRefund.CreationDate,
                CreatorId = orderRefund.CreatorId,
                OrderId = orderRefund.OrderId,
                PaymentId = null,
                Updated = orderRefund.Updated
            };
        }

    }
}
