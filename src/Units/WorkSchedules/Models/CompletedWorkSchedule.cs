/*
 * Holds schedule entries grouped by UserScheduleViewWithAddress, plus StartTime, EndTime and
 * Interval. Unlike the DTOs, it uses auto-properties and has no JSON attributes.
 */
using System;
using System.Collections.Generic;
using welbeTra.Core.Common.Models.POCO;
using welbeTra.Core.Units.Users.DbViews;

namespace welbeTra.Core.Units.WorkSchedules.Models
{
    public class CompletedWorkSchedule
    {
        public Dictionary<UserScheduleViewWithAddress, List<UserMainShedulerPOCO>> WorkSchedules { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public int Interval { get; set; }

    }
}
