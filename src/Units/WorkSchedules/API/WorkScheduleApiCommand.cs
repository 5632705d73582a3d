/*
 * Defines the work-schedule API commands as typed enum values, each pairing an integer value with
 * a snake_case name and handing both unchanged to the base type.
 */
using welbeTra.Core.Common.Network.Rest.Enums;

namespace welbeTra.Core.Units.WorkSchedules.API
{
    internal class WorkScheduleApiCommand : TypesafeEnum
    {
        public WorkScheduleApiCommand(int value, string name) : base(value, name)
        {
        }

        /// <summary>
        /// Each command is created once when the type is initialized and shared as a static
        /// read-only instance.
        /// </summary>
        public static readonly WorkScheduleApiCommand GetWorkSchedules = new WorkScheduleApiCommand(1, "get_work_schedules");
        public static readonly WorkScheduleApiCommand SaveWorkShedules = new WorkScheduleApiCommand(3, "save_work_schedules");
        public static readonly WorkScheduleApiCommand UpdateWorkSchedules = new WorkScheduleApiCommand(3, "update_work_schedules");
        public static readonly WorkScheduleApiCommand SaveMonthWorkSchedules = new WorkScheduleApiCommand(3, "save_month_work_schedules");
    }
}
