/*
 * Minimal discount shape for reports, with only Id and Name.
 */
namespace welbeTra.Core.Units.Discounts.DbViews
{
	public class ReportDiscountView
	{
		public string Id { get; set; }
		public string Name { get; set; }
	}
}
