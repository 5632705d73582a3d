/*
 * Service rows read for lists. ServiceCollection turns each one into a ServicePOCO and keeps it
 * sorted.
 */
namespace welbeTra.Core.Units.Services.DbViews
{
    public class ServiceView
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Category { get; set; }

        public double Price { get; set; }

        public string Code { get; set; }

        public bool IsActive { get; set; }

        public string CategoryId { get; set; }
    }
}
