/*
 * Pairs a department-service database view with the list of material ids attached to it.
 */
using System.Collections.Generic;
using welbeTra.Core.Units.Services.DbViews;
using welbeTra.Core.Units.Services.Entities;

namespace welbeTra.Core.Units.Services.Models
{
    public class DepartmentService
    {
        public DepartmentServiceView DepartmentServiceView { get; set; }
        public List<string> MaterialIds { get; set; }
    }
}
