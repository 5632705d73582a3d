/*
 * Bundles a user role, an order status and a repeat-order flag into one plain value object with
 * settable properties.
 */
using welbeTra.Core.Units.Users.Enums;
using welbeTra.Core.Units.Users.Models;

namespace welbeTra.Core.Units.Orders.Models

{
    public class EditOrderPermission
    {
        public RoleEnum UserRole { get; set; }
        public OrderStatuses OrderStatus { get; set; }

        public bool IsOrderRepeat { get; set; }
    }
}
