/*
 * Table row for MaterialCategories keyed by the string Id; MaterialCategoryMapper fills every
 * column, including LastUpdated, straight from a MaterialCategory.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using welbeTra.Core.Common.Database.Models;

namespace welbeTra.Core.Units.Materials.Entities
{
	[Table("MaterialCategories")]
	public class MaterialCategoryEntity : Entity
	{
		[Key]
		public string Id { get; set; }
		public string Name { get; set; }
		public int Type { get; set; }
		public bool CanEdit { get; set; }
		public long LastUpdated { get; set; }
	}
}
