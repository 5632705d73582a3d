using welbeTra.Core.Units.Departments.Enums;

namespace welbeTra.Core.Units.Departments.DbViews
{
	/// <summary>
	/// Represents a department view model to DepartmentPayUtil view.
	/// </summary>
	public class DepartmentPayUtilView
	{
		/// <summary>
		/// The unique identifier.
		/// </summary>
		public string Id { get; set; }
		/// <summary>
		/// The tax type.
		/// </summary>
		public TaxTypeEnum? TaxType { get; set; }
		/// <summary>
		/// Indicates rather payment by cash is allowed in department.
		/// </summary>
		public bool CashPayAllowed { get; set; }
		/// <summary>
		/// Indicates rather payment by card is allowed in department.
		/// </summary>
		public bool CardPayAllowed { get; set; }
		/// <summary>
		/// Indicates rather payment by bank is allowed in department.
		/// </summary>
		public bool BankPayAllowed { get; set; }
	}
}
