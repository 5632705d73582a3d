/*
 * Query row that pairs a department id with a material id.
 */
namespace welbeTra.Core.Units.Services.DbViews
{
    public class DepartmentServiceMaterialView
    {
        public string DepartmentId { get; set; }

        public string MaterialId { get; set; }
    }
}
