/*
 * Keeps a reduced copy of a service line, namely name, code, amount and discount amount, taken
 * from an OrderServicePOCO or set one by one after the empty constructor.
 */
namespace welbeTra.Core.Units.Orders.Models
{
    public class PrintOrderServiceView
    {
        public string Name { get; set; }
        public double DiscountAmount { get; set; }
        public double Amount { get; set; }
        public string Code { get; set; }

        public PrintOrderServiceView()
        {

        }

        /// <summary>
        /// Values are copied at construction, so later changes to the service do not show up here.
        /// </summary>
        public PrintOrderServiceView(OrderServicePOCO orderService)
        {
            Name = orderService.Name;
            DiscountAmount = orderService.DiscountAmount;
            Amount = orderService.Amount;
            Code = orderService.Code;
        }
    }
}
