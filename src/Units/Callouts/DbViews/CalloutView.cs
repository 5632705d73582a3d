/*
 * Flat read model of one callout, combining address parts, client name, patient count,
 * coordinates, status and execution time. ScheduleDate, Lon and Lat are nullable, so rows lacking
 * them still load.
 */
using System;
using welbeTra.Core.Units.Callouts.Enums;

namespace welbeTra.Core.Units.Callouts.DbViews
{
	public class CalloutView
	{
		public string Id { get; set; }

		public string Address { get; set; }

		public string BuildingNumber { get; set; }

		public string ClientName { get; set; }

		public DateTime? ScheduleDate { get; set; }

		public int PatientsCount { get; set; }

		public string ResponsibleUserId { get; set; }

		public double? Lon { get; set; }

		public double? Lat { get; set; }

		public CalloutStatusEnum CalloutStatus { get; set; }

		public int CalloutExecutionTime { get; set; }
    }
}
