/*
 * Flat row of a material's display fields plus Category text and MaterialCategoryId; MaterialPOCO
 * copies and compares all fields except MaterialCategoryId.
 */
namespace welbeTra.Core.Units.Materials.DbViews
{
	public class MaterialView
	{ 
		public string Id { get; set; }
		public string Name { get; set; }
		public string Code { get; set; }
		public string Category { get; set; }
		public string Description { get; set; }
		public string Color { get; set; }
		public bool IsActive { get; set; }
		public string MaterialCategoryId { get; set; }
	}
}
