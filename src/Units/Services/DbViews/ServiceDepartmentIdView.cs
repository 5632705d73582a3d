namespace welbeTra.Core.Units.Services.DbViews
{
    /// <summary>
    /// Query row pairing a service with a department that offers it.
    /// </summary>
    public class ServiceDepartmentIdView
    {
        public string ServiceId { get; set; }
        public string DepartmentId { get; set; }
    }
}
