/*
 * An in-process event hub: each public method raises the one matching event with this as sender
 * and passes its argument through unchanged. The null-conditional Invoke makes every method a
 * no-op when nothing is subscribed. Handlers run synchronously on the caller's thread in
 * subscription order. A handler that throws sends the exception back to the caller, and the
 * handlers after it are skipped. The class implements both hub interfaces, so code that raises
 * notifications and code that listens to them can share one instance.
 */
using System;
using System.Collections.Generic;
using welbeTra.Core.Common.Abstractions;
using welbeTra.Core.Common.Enums;
using welbeTra.Core.Common.Network.WS.Enums;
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
using welbeTra.Core.Units.Callouts.DbViews;
using welbeTra.Core.Units.WorkSchedules.DTO;
using welbeTra.Core.Units.WorkSchedules.Models;

namespace welbeTra.Core.Common.Services
{
    internal class NotificationHubService : INotificationHubService, IInternalNotificationHubService
    {
        /// <summary>
        /// Raised only from SocketChanged, which NetworkAccessibilityService calls only when the
        /// status really changes.
        /// </summary>
        public event EventHandler<SocketStatus> OnSocketChanged;
        public event EventHandler<string> OnLocalizationChanged;
        public event EventHandler<IEnumerable<PatientEntity>> OnPatientsChanged;
        public event EventHandler<IEnumerable<RegionEntity>> OnRegionsChanged;
        public event EventHandler<IEnumerable<ClinicView>> OnClinicsChanged;
        public event EventHandler<IEnumerable<DoctorView>> OnDoctorsChanged;
        public event EventHandler<IEnumerable<DepartmentView>> OnDepartmentsChanged;
        public event EventHandler<IEnumerable<MaterialView>> OnMaterialsChanged;
        public event EventHandler<IEnumerable<OrderView>> OnOrdersChanged;
        public event EventHandler<IEnumerable<ServiceView>> OnServicesChanged;
        public event EventHandler<IEnumerable<UserView>> OnUsersChanged;
        public event EventHandler<IEnumerable<DiscountView>> OnDiscountsChanged;
        /// <summary>
        /// Carries only the ids of deleted orders, not the order views themselves.
        /// </summary>
        public event EventHandler<IEnumerable<string>> OnOrdersDeleted;
        public event EventHandler<IEnumerable<CityEntity>> OnCitiesChanged;
        /// <summary>
        /// LogOutService subscribes to this event in its constructor and detaches after the first
        /// raise. InvalidActivation makes it also clear the timeless token and cabinet.
        /// </summary>
        public event EventHandler<LogoutType> OnAutoLogout;
        public event EventHandler<DailyEarning> OnUpdateDailyEarning;
        public event EventHandler<SyncStatus> OnSyncChanged;
        public event EventHandler<DayWorkSheduleData> OnDayScheduleChanged;
        /// <summary>
        /// Plain EventHandler with no payload; listeners must reload the schedule themselves.
        /// </summary>
        public event EventHandler OnWorkScheduleChanged;
        public event EventHandler<CalloutView> OnCalloutChanged;
        /// <summary>
        /// Carries no data; it only signals that a REST call succeeded.
        /// </summary>
        public event EventHandler OnSuccessfullRestResponse;
        public event EventHandler<Dictionary<string, List<DayWorkSchedule>>> OnMonthWorkScheduleChanged;
        public event EventHandler<string> OnCalloutDeleted;

        public void SocketChanged(SocketStatus status)
        {
            OnSocketChanged?.Invoke(this, status);
        }

        public void SuccessfullRestResponse()
        {
            // EventArgs.Empty is passed instead of a new instance, so no object is allocated per
            // call.
            OnSuccessfullRestResponse?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The dictionary reference goes to every handler as-is, so a handler that changes it
        /// affects the caller and any later handlers.
        /// </summary>
        public void MonthScheduleChanged(Dictionary<string, List<DayWorkSchedule>> workSchedules)
        {
            OnMonthWorkScheduleChanged?.Invoke(this, workSchedules);
        }

        /// <summary>
        /// Only the callout id is sent, unlike CalloutChanged, which sends the full view.
        /// </summary>
        public void CalloutDeleted(string id)
        {
            OnCalloutDeleted?.Invoke(this, id);
        }
        
        public void CalloutChanged(CalloutView callout)
        {
            OnCalloutChanged?.Invoke(this, callout);
        }
        
        public void WorkScheduleChanged()
        {
            OnWorkScheduleChanged?.Invoke(this, EventArgs.Empty);
        }
        
        public void SyncChanged(SyncStatus status)
        {
            OnSyncChanged?.Invoke(this, status);
        }

        public void UpdateDailyEarning(DailyEarning dailyEarning)
        {
            OnUpdateDailyEarning?.Invoke(this, dailyEarning);
        }

        public void DayScheduleChanged(DayWorkSheduleData workSheduleData)
        {
            OnDayScheduleChanged?.Invoke(this, workSheduleData);
        }

        public void LocalizationChanged(string locale)
        {
            OnLocalizationChanged?.Invoke(this, locale);
        }

        /// <summary>
        /// The sequence is passed without being materialized, so a lazy IEnumerable is enumerated
        /// again by each handler that reads it. The same holds for every collection event below.
        /// </summary>
        public void PatientsChanged(IEnumerable<PatientEntity> patients)
        {
            OnPatientsChanged?.Invoke(this, patients);
        }

        public void RegionsChanged(IEnumerable<RegionEntity> regions)
        {
            OnRegionsChanged?.Invoke(this, regions);
        }

        public void ClinicsChanged(IEnumerable<ClinicView> clinics)
        {
            OnClinicsChanged?.Invoke(this, clinics);
        }

        public void DoctorsChanged(IEnumerable<DoctorView> doctors)
        {
            OnDoctorsChanged?.Invoke(this, doctors);
        }

        public void MaterialsChanged(IEnumerable<MaterialView> materials)
        {
            OnMaterialsChanged?.Invoke(this, materials);
        }

        public void DepartmentsChanged(IEnumerable<DepartmentView> departments)
        {
            OnDepartmentsChanged?.Invoke(this, departments);
        }

        public void ServicesChanged(IEnumerable<ServiceView> services)
        {
            OnServicesChanged?.Invoke(this, services);
        }

        public void OrdersChanged(IEnumerable<OrderView> orders)
        {
            OnOrdersChanged?.Invoke(this, orders);
        }

        public void UsersChanged(IEnumerable<UserView> users)
        {
            OnUsersChanged?.Invoke(this, users);
        }

        public void DiscountsChanged(IEnumerable<DiscountView> discounts)
        {
            OnDiscountsChanged?.Invoke(this, discounts);
        }

        /// <summary>
        /// The ids reach listeners in the same sequence object the caller supplied.
        /// </summary>
        public void OrdersDeleted(IEnumerable<string> orderIds)
        {
            OnOrdersDeleted?.Invoke(this, orderIds);
        }

        public void CitiesChanged(IEnumerable<CityEntity> cities)
        {
            OnCitiesChanged?.Invoke(this, cities);
        }

        /// <summary>
        /// Calling this with no subscriber, for example after LogOutService has already detached,
        /// does nothing.
        /// </summary>
        public void AutoLogout(LogoutType logoutType)
        {
            OnAutoLogout?.Invoke(this, logoutType);
        }


    }
}
