/*
 * Declares three fixed command values, each pairing a numeric code with a string name through the
 * typesafe enum base.
 */
using welbeTra.Core.Common.Network.Rest.Enums;

namespace welbeTra.Core.Units.Duties.API
{
    internal class DutiesApiCommand : TypesafeEnum
    {
        public DutiesApiCommand(int value, string name) : base(value, name) { }
        
        /// <summary>
        /// The string name here is get_open_duties, which does not match the field name GetDuties.
        /// </summary>
        public static readonly DutiesApiCommand GetDuties = new DutiesApiCommand(1, "get_open_duties");
        public static readonly DutiesApiCommand GetDuty = new DutiesApiCommand(2, "get_duty");
        public static readonly DutiesApiCommand SaveDuty = new DutiesApiCommand(3, "save_duty");
    }
}
