/*
 * Table row that links a service to one component id. The mapper gives it a new GUID key.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using welbeTra.Core.Common.Database.Models;

namespace welbeTra.Core.Units.Services.Entities
{
    [Table("ServiceComponent")]
    public class ServiceComponentEntity : Entity
    {
        [Key]
        public string Id { get; set; }

        public string ServiceId { get; set; }

        public string ComponentId { get; set; }
    }
}
