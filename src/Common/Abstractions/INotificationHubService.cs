/*
 * Subscription side of in-app notifications: one event per kind of change, covering sockets,
 * locale, sync, logout, schedules, callouts, earnings and each entity collection. Most events
 * carry their payload as the EventHandler<T> argument, while OnWorkScheduleChanged and
 * OnSuccessfullRestResponse are plain EventHandler and deliver only EventArgs. With ordinary event
 * storage, each subscribed handler keeps its subscriber reachable from the hub until it
 * unsubscribes, so shorter-lived subscribers should remove their handlers.
 */
using System;
using System.Collections.Generic;
using welbeTra.Core.Common.Enums;
using welbeTra.Core.Common.Network.WS.Enums;
using welbeTra.Core.Units.Callouts.DbViews;
using welbeTra.Core.Units.Cities.Entities;
using welbeTra.Core.Units.Clinics.DbView;
using welbeTra.Core.Units.Departments.DbViews;
using welbeTra.Core.Units.Discounts.DbViews;
using welbeTra.Core.Units.Doctors.DbViews;
using welbeTra.Core.Units.Materials.DbViews;
using welbeTra.Core.Units.Orders.DbViews;
using welbeTra.Core.Units.Patients.Entities;
using welbeTra.Core.Units.Regions.Entities;
using welbeTra.Core.Units.Reports.Models;
using welbeTra.Core.Units.Services.DbViews;
using welbeTra.Core.Units.Users.DbViews;
using welbeTra.Core.Units.WorkSchedules.DTO;
using welbeTra.Core.Units.WorkSchedules.Models;

namespace welbeTra.Core.Common.Abstractions
{
    public interface INotificationHubService
    {
        event EventHandler<SocketStatus> OnSocketChanged;

        event EventHandler<string> OnLocalizationChanged;

        event EventHandler<IEnumerable<PatientEntity>> OnPatientsChanged;

		event EventHandler<IEnumerable<RegionEntity>> OnRegionsChanged;

        event EventHandler<IEnumerable<ClinicView>> OnClinicsChanged;

        event EventHandler<IEnumerable<DoctorView>> OnDoctorsChanged;

        event EventHandler<IEnumerable<MaterialView>> OnMaterialsChanged;

        event EventHandler<IEnumerable<OrderView>> OnOrdersChanged;

        event EventHandler<IEnumerable<DepartmentView>> OnDepartmentsChanged;

        event EventHandler<IEnumerable<ServiceView>> OnServicesChanged;

        event EventHandler<IEnumerable<UserView>> OnUsersChanged;

        event EventHandler<IEnumerable<DiscountView>> OnDiscountsChanged;

        /// <summary>
        /// Deleted orders arrive as id strings, so handlers get no other order data from the
        /// payload.
        /// </summary>
        event EventHandler<IEnumerable<string>> OnOrdersDeleted;

        event EventHandler<IEnumerable<CityEntity>> OnCitiesChanged;

        event EventHandler<LogoutType> OnAutoLogout;

        event EventHandler<DailyEarning> OnUpdateDailyEarning;

        event EventHandler<SyncStatus> OnSyncChanged;

        event EventHandler<DayWorkSheduleData> OnDayScheduleChanged;

        event EventHandler OnWorkScheduleChanged;

        event EventHandler<CalloutView> OnCalloutChanged;

        event EventHandler OnSuccessfullRestResponse;

        /// <summary>
        /// The payload maps string keys to lists of day schedules; this is the only event with a
        /// dictionary argument.
        /// </summary>
        event EventHandler<Dictionary<string, List<DayWorkSchedule>>> OnMonthWorkScheduleChanged;
        event EventHandler<string> OnCalloutDeleted;
    }
}
