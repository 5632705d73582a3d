/*
 * Query row that pairs an order service view with the ids of its materials.
 */
using System.Collections.Generic;

namespace welbeTra.Core.Units.Services.DbViews
{
    public class DepartmentOrderServiceMaterialView
    {
        public DepartmentOrderServiceView Service { get; set; }

        public List<string> MaterialIds { get; set; }
    }
}
