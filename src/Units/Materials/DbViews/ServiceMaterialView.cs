/*
 * Flat row with the same display fields as MaterialView, but tied to a ServiceId instead of a
 * category id.
 */
namespace welbeTra.Core.Units.Materials.DbViews
{
	public class ServiceMaterialView
	{
		public string Id { get; set; }
		
		public string Name { get; set; }
		
		public string Code { get; set; }
		
		public string Category { get; set; }
		
		public string Description { get; set; }
		
		public string Color { get; set; }
		
		public bool IsActive { get; set; }

		public string ServiceId { get; set; }
	}
}
