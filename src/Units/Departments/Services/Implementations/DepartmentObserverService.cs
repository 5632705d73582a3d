/*
 * Keeps a list of pay department views for the current profile's department ids and reloads it
 * when the notification hub reports department changes. The first load starts from the constructor
 * and is not awaited, so DepartmentViews can still be null just after construction. Reloads happen
 * only between Subscribe and Unsubscribe, and DepartmentUpdated fires after each reload.
 */
using welbeTra.Core.Common.Abstractions;
using welbeTra.Core.Units.Departments.DbViews;
using welbeTra.Core.Units.Departments.Services.Abstractions;
using welbeTra.Core.Units.Profile.Abstractions;
using System;
using System.Collections.Generic;

namespace welbeTra.Core.Units.Departments.Services.Implementations
{
    public class DepartmentObserverService : IDepartmentObserverService
    {
        #region - Dependencies -

        private readonly INotificationHubService _notificationHubService;
        private readonly IDepartmentCacheService _departmentCacheService;
        private readonly IProfileService _profileService;

        #endregion

        #region - Public Properties -

        /// <summary>
        /// Replaced with a new list on every reload rather than edited in place.
        /// </summary>
        public List<DepartmentPayUtilView> DepartmentViews { get; private set; }

        public event EventHandler DepartmentUpdated;

        #endregion

        #region - Constructors -

        public DepartmentObserverService(INotificationHubService notificationHubService, IDepartmentCacheService departmentCacheService, IProfileService profileService)
        {
            _notificationHubService = notificationHubService;
            _departmentCacheService = departmentCacheService;
            _profileService = profileService;

            Init();
        }

        #endregion

        #region - Init -

        /// <summary>
        /// Declared async void so the constructor can start it without awaiting.
        /// </summary>
        private async void Init()
        {
            DepartmentViews = await _departmentCacheService.GetPayDepartmentView(_profileService.Profile.DepartmentIds);
        }

        #endregion

        #region - Public Methods -

        public void Subscribe()
        {
            _notificationHubService.OnDepartmentsChanged += DepartmentsChanged;
        }

        #endregion

        #region - Private Methods -

        /// <summary>
        /// The changed departments passed in are ignored; the whole list is rebuilt from the cache
        /// using the profile's ids. The event fires only after the assignment, so handlers read the
        /// new list.
        /// </summary>
        private async void DepartmentsChanged(object sender, IEnumerable<DepartmentView> departments)
        {
            DepartmentViews = await _departmentCacheService.GetPayDepartmentView(_profileService.Profile.DepartmentIds);

            DepartmentUpdated?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Removes the handler added by Subscribe. If Subscribe ran twice, the handler is attached
        /// twice and one Unsubscribe leaves one copy.
        /// </summary>
        public void Unsubscribe()
        {
            _notificationHubService.OnDepartmentsChanged -= DepartmentsChanged;
        }

        #endregion
    }
}
