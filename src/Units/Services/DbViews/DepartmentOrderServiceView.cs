/*
 * Query row for a service as used in orders. It has the same fields as CalloutServiceView,
 * including price, working days, discount flag and Plu.
 */
namespace welbeTra.Core.Units.Services.DbViews
{
    public class DepartmentOrderServiceView
    {
        public string Id { get; set; }

        public string ServiceId { get; set; }

        public string Code { get; set; }

        public string Name { get; set; }

        public double Price { get; set; }

        public int WorkingDays { get; set; }

        public string Remark { get; set; }

        public bool Questions { get; set; }

        public bool IsDiscountAllowed { get; set; }

        public int Plu { get; set; }
    }
}
