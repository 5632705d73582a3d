/*
 * Row of the DepartmentCities table that links one department to one city by their ids, with its
 * own Id as key.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using welbeTra.Core.Common.Database.Models;

namespace welbeTra.Core.Units.Departments.Entities
{
    [Table("DepartmentCities")]
    public class DepartmentCityEntity : Entity
    {
        [Key]
        public string Id { get; set; }
        public string CityId { get; set; }
        public string DepartmentId { get; set; }
    }
}
