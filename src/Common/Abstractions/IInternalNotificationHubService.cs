/*
 * Push side of in-app notifications: each method hands one kind of change, with its payload, to
 * whatever implements this interface. Method names and payload types line up with the On-prefixed
 * events of INotificationHubService; for example, OrdersChanged matches OnOrdersChanged, and both
 * use IEnumerable<OrderView>. Many methods pass whole collections of views or entities, others a
 * single status, locale or item, and two take nothing.
 */
using System.Collections.Generic;
using welbeTra.Core.Common.Enums;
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
    public interface IInternalNotificationHubService
    {
        void SyncChanged(SyncStatus status);

        /// <summary>
        /// SocketStatus is written with its namespace because this file has no using for
        /// Network.WS.Enums.
        /// </summary>
        void SocketChanged(Common.Network.WS.Enums.SocketStatus status);

        void LocalizationChanged(string locale);

        void PatientsChanged(IEnumerable<PatientEntity> patients);

		void RegionsChanged(IEnumerable<RegionEntity> regions);

		void ClinicsChanged(IEnumerable<ClinicView> clinics);

        void DoctorsChanged(IEnumerable<DoctorView> doctors);

        void MaterialsChanged(IEnumerable<MaterialView> materials);

        void OrdersChanged(IEnumerable<OrderView> orders);

        void DepartmentsChanged(IEnumerable<DepartmentView> departments);

        void ServicesChanged(IEnumerable<ServiceView> services);

        void UsersChanged(IEnumerable<UserView> users);

        void DiscountsChanged(IEnumerable<DiscountView> discounts);

        /// <summary>
        /// Deleted orders are identified by id strings, not by OrderView objects.
        /// </summary>
        void OrdersDeleted(IEnumerable<string> orderIds);

        void CitiesChanged(IEnumerable<CityEntity> cities);

        void AutoLogout(LogoutType logoutType);

        void UpdateDailyEarning(DailyEarning dailyEarning);

        void DayScheduleChanged(DayWorkSheduleData workSheduleData);

        void WorkScheduleChanged();

        void CalloutChanged(CalloutView callout);

        void SuccessfullRestResponse();

        void MonthScheduleChanged(Dictionary<string, List<DayWorkSchedule>> workSchedules);
        /// <summary>
        /// Singular counterpart to OrdersDeleted: one callout id string per call.
        /// </summary>
        void CalloutDeleted(string id);
    }
}
