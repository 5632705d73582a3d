using welbeTra.Core.Units.Departments.Enums;

namespace welbeTra.Core.Units.Departments.DbViews
{
	/// <summary>
	/// Represents a department view model.
	/// </summary>
	public class DepartmentView
	{
		/// <summary>
		/// The department id.
		/// </summary>
		public string Id { get; set; }

		/// <summary>
		/// The department name.
		/// </summary>
		public string Name { get; set; }

		/// <summary>
		/// The department type.
		/// </summary>
		public DepartmentTypeEnum Type { get; set; }

		/// <summary>
		/// The activity flag.
		/// </summary>
		public bool IsActive { get; set; }
		
		/// <summary>
		/// The region name.
		/// </summary>
		public string RegionName { get; set; }

		/// <summary>
		/// The region latitude.
		/// </summary>
		public double? RegionLat { get; set; }

		/// <summary>
		/// The region longitude.
		/// </summary>
		public double? RegionLon { get; set; }

		/// <summary>
		/// The region zoom.
		/// </summary>
		public int? RegionZoom { get; set; }
	}
}
