/*
 * Database row in the DiscountDepartments table that links one discount to one department by their
 * string ids.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using welbeTra.Core.Common.Database.Models;

namespace welbeTra.Core.Units.Discounts.Entities
{
	[Table("DiscountDepartments")]
	public class DiscountDepartmentEntity : Entity
	{
		/// <summary>
		/// Row key, separate from the two link ids.
		/// </summary>
		[Key]
		public string Id { get; set; }
		public string DiscountId { get; set; }
		public string DepartmentId { get; set; }
	}
}
