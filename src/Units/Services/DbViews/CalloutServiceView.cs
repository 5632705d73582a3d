/*
 * Query rows for a service offered as a callout, with its code, price, working days and flags. The
 * paired material-view type also carries the service's material ids and a display string.
 */
using welbeTra.Core.Resources;
using System.Collections.Generic;

namespace welbeTra.Core.Units.Services.DbViews
{
    public class CalloutServiceView
    {
        public string Id { get; set; }

        public string ServiceId { get; set; }

        public string Code { get; set; }

        public string Name { get; set; }

        public double Price { get; set; }

        public int WorkingDays { get; set; }

        public string Remark { get; set; }

        public bool Questions { get; set; }

        public bool IsDiscountAllowed { get; set; }

        public int Plu { get; set; }
    }

    public class DepartmentCalloutServiceMaterialView
    {
        public CalloutServiceView Service { get; set; }

        public List<string> MaterialIds { get; set; }

        /// <summary>
        /// Shows the name, then the price in N format under the current culture, then a translated
        /// currency label. Service must be set, or this throws a NullReferenceException.
        /// </summary>
        public override string ToString()
        {
            return $"{Service.Name} - {Service.Price:N} {Translator.GetText("UahString")}";
        }
    }
}
