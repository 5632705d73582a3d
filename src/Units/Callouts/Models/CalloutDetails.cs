/*
 * Pairs one GetCallout with its list of order entities, both set once in the constructor and
 * exposed as public fields.
 */
using System.Collections.Generic;
using welbeTra.Core.Units.Orders.Entities;

namespace welbeTra.Core.Units.Callouts.Models
{
    public class CalloutDetails
    {
        public GetCallout GetCallout;

        public List<OrderEntity> Orders;

        public CalloutDetails(GetCallout getCallout, List<OrderEntity> orders)
        {
            GetCallout = getCallout;
            Orders = orders;
        }
    }
}
