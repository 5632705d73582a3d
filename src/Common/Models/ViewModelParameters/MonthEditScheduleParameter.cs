/*
 * Fixed after construction: it holds a user id, a date and a list of ShedulePOCO days. The
 * constructor stores the list reference as given, so changes made through it by either side are
 * visible to both.
 */
using System;
using System.Collections.Generic;
using welbeTra.Core.Common.Models.POCO;

namespace welbeTra.Core.Common.Models.ViewModelParameters
{
    public class MonthEditScheduleParameter
    {
        public DateTime Date { get; }
        public string UserId { get; }
        public List<ShedulePOCO> Schedules { get; }

        public MonthEditScheduleParameter(string userId, DateTime date, List<ShedulePOCO> schedules)
        {
            UserId = userId;
            Date = date;
            Schedules = schedules;
        }
    }
}
