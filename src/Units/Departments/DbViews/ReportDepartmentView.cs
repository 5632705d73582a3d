namespace welbeTra.Core.Units.Departments.DbViews
{
	/// <summary>
	/// Represents a department view model used in reports.
	/// </summary>
	public class ReportDepartmentView
	{
		/// <summary>
		/// The department id.
		/// </summary>
		public string Id { get; set; }

		/// <summary>
		/// The department name.
		/// </summary>
		public string Name { get; set; }
	}
}
