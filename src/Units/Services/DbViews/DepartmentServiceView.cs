/*
 * Query row for a service's department listing. Materials is a single string, not a list.
 */
namespace welbeTra.Core.Units.Services.DbViews
{
    public class DepartmentServiceView
    {
        public string Id { get; set; }

        public string Department { get; set; }

        public string DepartmentId { get; set; }

        public double Price { get; set; }

        public string Materials { get; set; }
    }
}
