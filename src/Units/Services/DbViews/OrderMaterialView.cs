/*
 * Query row that pairs a service id with a material id.
 */
namespace welbeTra.Core.Units.Services.DbViews
{
    public class OrderMaterialView
    {
        public string ServiceId { get; set; }

        public string MaterialId { get; set; }
    }
}
