/*
 * Holds one service line of an order for display and editing, filled from an OrderServiceView or
 * left at defaults by the parameterless constructor. Its remove command publishes a message with
 * the item, and EditOrderPermission is read through the OrderCompletionPOCO type rather than from
 * the item, so all items report the same permission at any moment.
 */
using System.Collections.Generic;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using MvvmCross.Plugins.Messenger;
using welbeTra.Core.Common.Models.Messages;
using welbeTra.Core.Units.Orders.DbViews;

namespace welbeTra.Core.Units.Orders.Models
{
    public class OrderServicePOCO
    {
        public string Id { get; set; }
        public string OrderId { get; set; }
        public string ServiceId { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public double Price { get; set; }
        public double Amount { get; set; }
        public double DiscountAmount { get; set; }
        public string DiscountId { get; set; }
        public int WorkingDays { get; set; }
        public bool IsRefunded { get; set; }
        public string OrderRefundId { get; set; }
        public bool IsDiscountAllowed { get; set; }
        public int Plu { get; set; }
        public bool Questions { get; set; }
        public List<string> MaterialIds { get; set; }

        /// <summary>
        /// Changes the given view in place and returns that same instance, so it can be used inside
        /// a Select; a null service throws NullReferenceException.
        /// </summary>
        public static OrderServiceView SetOrderId(OrderServiceView service, string orderId)
        {
            service.OrderId = orderId;
            return service;
        }

        /// <summary>
        /// Created on first read and cached, then publishes a message with this item as both
        /// arguments.
        /// </summary>
        public IMvxAsyncCommand RemoveOrderServiceCommand => _removeOrderServiceCommand ??
            (_removeOrderServiceCommand = new MvxAsyncCommand(async () =>
            {
                Mvx.Resolve<IMvxMessenger>().Publish(new RemoveOrderServiceMessage(this, this));
            }));

        public EditOrderPermission EditOrderPermission => OrderCompletionPOCO.EditOrderPermissionForServices;

        private MvxAsyncCommand _removeOrderServiceCommand;

        /// <summary>
        /// Questions and MaterialIds are not copied, so they keep false and null.
        /// </summary>
        public OrderServicePOCO(OrderServiceView orderService)
        {
            Id = orderService.Id;
            OrderId = orderService.OrderId;
            ServiceId = orderService.ServiceId;
            Code = orderService.Code;
            Name = orderService.Name;
            Price = orderService.Price;
            Amount = orderService.Amount;
            DiscountAmount = orderService.DiscountAmount;
            WorkingDays = orderService.WorkingDays;
            IsRefunded = orderService.IsRefunded;
            OrderRefundId = orderService.OrderRefundId;
            IsDiscountAllowed = orderService.IsDiscountAllowed;
            Plu = orderService.Plu;
            DiscountId = orderService.DiscountId;
        }

        public OrderServicePOCO()
        {
        }
    }
}
