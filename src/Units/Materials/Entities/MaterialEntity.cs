/*
 * Table row for Materials keyed by the string Id; MaterialMapper fills every column from a
 * Material, and MaterialsSyncService reads MAX(LastUpdated) from this table to choose where
 * syncing resumes.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using welbeTra.Core.Common.Database.Models;


namespace welbeTra.Core.Units.Materials.Entities
{
	[Table("Materials")]
	public class MaterialEntity : Entity
	{
		[Key]
		public string Id { get; set; }
		public string ExtId { get; set; }
		public string Code { get; set; }
		public string Name { get; set; }
		public string Description { get; set; }
		public string Color {  get; set; }
		public string CategoryId { get; set; }
		public bool IsActive {  get; set; }
		public long LastUpdated { get; set; }
	}
}
