namespace welbeTra.Core.Units.Services.DbViews
{
    /// <summary>
    /// Single-column query row listing departments of a service.
    /// </summary>
    public class ServiceDepartmentIdView
    {
        public string DepartmentId { get; set; }
    }
}
