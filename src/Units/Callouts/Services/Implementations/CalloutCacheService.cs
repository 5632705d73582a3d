/*
 * Loads callouts from the local database for screens that list or show them. Summary rows come
 * from two raw SQL queries run through the query wrapper, and full entities come from the callouts
 * repository. GetCallouts fills in a one-day date window and an optional city condition, then
 * binds its positional parameters in the order their placeholders appear. GetCallout runs the
 * single-callout query and keeps the first row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using welbeTra.Core.Common.Database.Abstractions;
using welbeTra.Core.Units.Callouts.DbViews;
using welbeTra.Core.Units.Callouts.Entities;
using welbeTra.Core.Units.Callouts.Services.Abstractions;

namespace welbeTra.Core.Units.Callouts.Services.Implementations
{
    internal class CalloutCacheService : ICalloutCacheService
    {
        public CalloutCacheService(IDataContextService dataContextService)
        {
            _dataContextService = dataContextService;
        }

        private readonly IDataContextService _dataContextService;

        /// <summary>
        /// Placeholders {0} and {1} take date strings and {2} takes an optional condition. {2}
        /// lands right after the UserDepartments ON clause, so it becomes part of that left join.
        /// Callouts whose user fails it get a null DepartmentId and are dropped by the WHERE. GROUP
        /// BY folds the one-row-per-patient join into one row per callout. COUNT(patient.Id) skips
        /// nulls, so a callout with no orders reports 0 patients.
        /// </summary>
        private const string GetCalloutsQuery =
                  @"Select 
        callout.Id as Id,
        address.Description as Address,
        address.BuildingNumber as BuildingNumber,
        group_concat(FullName(patient.LastName, patient.Name, patient.PaternalName), ', ') as ClientName,
        callout.SheduledDateTime as ScheduleDate,
        COUNT(patient.Id) as PatientsCount,
        callout.ResponsibleUserId as ResponsibleUserId,
        address.Longitude as Lon,
        address.Latitude as Lat,
        callout.Status as CalloutStatus,
        callout.CalloutExecutionTime as CalloutExecutionTime
        from Callouts callout
        left join Addresses address on(callout.AddressId = address.Id)
        left join CalloutOrders calloutOrder on(calloutOrder.CalloutId = callout.Id)
        left join Orders ordere on(calloutOrder.OrderId = ordere.Id)
        left join Patients patient on(ordere.PatientId = patient.Id)
        left join Users user on (user.Id = callout.ResponsibleUserId)
        left join UserDepartments userDepartment on (userDepartment.UserId = callout.ResponsibleUserId)
        {2}
        Where datetime(callout.SheduledDateTime) between datetime('{0}') and datetime('{1}') 
        and userDepartment.DepartmentId = ?
        GROUP By callout.Id";

        /// <summary>
        /// Same shape as the list query, but with no user or department joins and no date window.
        /// Patient names are joined with "; " rather than ", ".
        /// </summary>
        private const string GetCalloutQuery =
                 @"Select 
        callout.Id as Id,
        address.Description as Address,
        address.BuildingNumber as BuildingNumber,
        group_concat(FullName(patient.LastName, patient.Name, patient.PaternalName), '; ') as ClientName,
        callout.SheduledDateTime as ScheduleDate,
        COUNT(patient.Id) as PatientsCount,
        callout.ResponsibleUserId as ResponsibleUserId,
        callout.CalloutExecutionTime as CalloutExecutionTime,
        address.Longitude as Lon,
        address.Latitude as Lat,
        callout.Status as CalloutStatus
        from Callouts callout
        left join Addresses address on(callout.AddressId = address.Id)
        left join CalloutOrders calloutOrder on(calloutOrder.CalloutId = callout.Id)
        left join Orders ordere on(calloutOrder.OrderId = ordere.Id)
        left join Patients patient on(ordere.PatientId = patient.Id)
        where callout.Id = ?
        GROUP By callout.Id";


        /// <summary>
        /// An empty or null departmentId returns an empty list without touching the database. The
        /// window runs from selectedDate to exactly 24 hours later, inclusive at both ends. A time
        /// of day on selectedDate shifts the whole window.
        /// </summary>
        public async Task<List<CalloutView>> GetCallouts(DateTime selectedDate, string departmentId, string cityId = null)
        {
            if (string.IsNullOrEmpty(departmentId))
                return new List<CalloutView>();

            var dateFrom = string.Format("{0:yyyy-MM-dd HH:mm:ss}", selectedDate);
            var dateTo = string.Format("{0:yyyy-MM-dd HH:mm:ss}", selectedDate.AddDays(1));
            var city = string.Empty;
            var parameters = new List<object>();
            // The city value must be added before the department value, because its ? comes
            // earlier in the formatted SQL text.
            if (!string.IsNullOrEmpty(cityId))
            {
                city = "and user.ResponsibleCityId = ?";
                parameters.Add(cityId);
            }
            parameters.Add(departmentId);

            var callouts = await _dataContextService.QueryWrapper.QueryAsync<CalloutView>(string.Format(GetCalloutsQuery, dateFrom, dateTo, city), parameters.ToArray());
            return callouts;
        }



        /// <summary>
        /// Returns null when no callout has this id.
        /// </summary>
        public async Task<CalloutView> GetCallout(string calloutId)
        {
            var callout = await _dataContextService.QueryWrapper.QueryAsync<CalloutView>(GetCalloutQuery, calloutId);

            return callout.FirstOrDefault();
        }


        /// <summary>
        /// Looks up the repository row whose Id equals the given id.
        /// </summary>
        public Task<CalloutEntity> GetCalloutEntity(string id)
        {
            return _dataContextService.CalloutsRepository.Get(
                x => x.Id == id);
        }
    }
}
