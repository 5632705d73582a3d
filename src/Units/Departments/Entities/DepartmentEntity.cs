using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using welbeTra.Core.Common.Database.Models;
using welbeTra.Core.Units.Departments.Enums;

namespace welbeTra.Core.Units.Departments.Entities
{
	/// <summary>
	/// Represents a department entity to save in data base.
	/// </summary>
	[Table("Departments")]
	public class DepartmentEntity : Entity
	{
		/// <summary>
		/// The unique identifier
		/// </summary>
		[Key]
		public string Id { get; set; }

		/// <summary>
		/// The department name.
		/// </summary>
		public string Name { get; set; }

		/// <summary>
		/// The company identifier.
		/// </summary>
		public string CompanyId { get; set; }

		/// <summary>
		/// The department contact phone.
		/// </summary>
		public string Phone { get; set; }

		/// <summary>
		/// The department email.
		/// </summary>
		public string Email { get; set; }

		/// <summary>
		/// The department type.
		/// </summary>
		public DepartmentTypeEnum Type { get; set; }

		/// <summary>
		/// The comment.
		/// </summary>
		public string Comment { get; set; }

		/// <summary>
		/// The active flag.
		/// </summary>
		public bool IsActive { get; set; }

		/// <summary>
		/// The integration type
		/// </summary>
		public IntegrationTypeEnum IntegrationType { get; set; }

		/// <summary>
		/// The last updated
		/// </summary>
		public long LastUpdated { get; set; }

		/// <summary>
		/// The location. Should be null if department does not have specified/selected location in integration service.
		/// </summary>
		public int? Location { get; set; }

		/// <summary>
		/// The tax types.
		/// </summary>
		public TaxTypeEnum? TaxType { get; set; }

		/// <summary>
		/// Indicates rather payment by cash is allowed.
		/// </summary>
		public bool CashPayAllowed { get; set; }

		/// <summary>
		/// Indicates rather payment by card is allowed.
		/// </summary>
		public bool CardPayAllowed { get; set; }

		/// <summary>
		/// Indicates rather payment by bank is allowed.
		/// </summary>
		public bool BankPayAllowed { get; set; }

		/// <summary>
		/// The region identifier.
		/// </summary>
		public string RegionId { get; set; }

		/// <inheritdoc/>
		public override bool Equals(object obj)
		{
			// Two entities are equal when their Id strings match, whatever the other fields hold;
			// two entities with null Id are also equal. The == comparison is ordinal, so ids that
			// differ only in letter case count as different departments.
			var entity = obj as DepartmentEntity;

			// Anything that is not a DepartmentEntity, including null, is never equal.
			if (entity == null) return false;

			return entity.Id == Id;
		}
	}
}
