/*
 * Declares one synchronous call that hands over a date range with day schedule lists grouped under
 * string keys.
 */
using System;
using System.Collections.Generic;
using welbeTra.Core.Units.WorkSchedules.Models;

namespace welbeTra.Core.Units.WorkSchedules.Services.Abstractions
{
    public interface IWorkScheduleAccessService
    {
        void SetWorkSchedules(DateTime from, DateTime to, Dictionary<string, List<DayWorkSchedule>> workSchedules);
    }
}
