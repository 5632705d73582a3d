/*
 * Database row for a company in the Companies table, keyed by Id. LastUpdated holds the server's
 * update stamp, which company sync uses as its cursor.
 */
using System.ComponentModel.DataAnnotations.Schema;
using welbeTra.Core.Common.Database.Models;

namespace welbeTra.Core.Units.Companies.Entities
{
    [Table("Companies")]
    public class CompanyEntity : Entity
    {
        [System.ComponentModel.DataAnnotations.Key]
        public string Id { get; set; }
        public string Name { get; set; }
        public int Code { get; set; }
        public string AddressLaw { get; set; }
        public string AddressReal { get; set; }
        public string Phone { get; set; }
        public string Email { get; set; }
        public string Director { get; set; }
        public bool IsActive { get; set; }
        public long LastUpdated { get; set; }
        public string CalloutServiceCategoryId { get; set; }

        /// <summary>
        /// Two entities are equal when their Ids are equal, whatever their other fields; null or
        /// any other type gives false.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is CompanyEntity companies)) return false;
            return companies.Id == Id;
        }
    }
}
