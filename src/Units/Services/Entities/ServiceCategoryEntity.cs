/*
 * Table row for a service category, with its name, numeric type, edit flag and last-updated stamp.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using welbeTra.Core.Common.Database.Models;

namespace welbeTra.Core.Units.Services.Entities
{
    [Table("ServiceCategories")]
    public class ServiceCategoryEntity : Entity
    {
        [Key]
        public string Id { get; set; }

        public string Name { get; set; }

        public int Type { get; set; }

        public bool CanEdit { get; set; }

        public long LastUpdated { get; set; }
    }
}
