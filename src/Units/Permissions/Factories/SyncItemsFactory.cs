/*
 * Decides which data items a client synchronises, based on the cabinet it runs in. GetSyncItems
 * maps a Cabinet value to one of three role-specific properties. Each property starts from a fresh
 * copy of the shared default list and appends its extra items. Every getter builds a new list on
 * each access, so a caller can change the returned list without affecting later calls. Cabinets
 * the switch does not match get an empty list, not the defaults.
 */
using welbeTra.Core.Units.Permissions.Enums;
using System.Collections.Generic;

namespace welbeTra.Core.Units.Permissions.Factories
{
    public static class SyncItemsFactory
    {
        public static List<DataItem> GetSyncItems(Cabinet cabinet)
        {
            switch (cabinet)
            {
                // Administrator and Director share the managers' list, which is the 16 defaults
                // plus Users, giving 17 items.
                case Cabinet.Administrator:
                case Cabinet.Director:
                    {
                        return GetManagersSyncItems;
                    }
                case Cabinet.CallCenter:
                    {
                        return GetCallCenterSyncItems;
                    }
                case Cabinet.Nurse:
                    {
                        return GetNurseSyncItems;
                    }
            }

            return new List<DataItem>();
        }

        public static List<DataItem> GetManagersSyncItems
        {
            get
            {
                var syncItems = new List<DataItem>(DefaultSyncItems)
                {
                    DataItem.Users
                };
                return syncItems;
            }
        }

        public static List<DataItem> GetCallCenterSyncItems
        {
            get
            {
                var syncItems = new List<DataItem>(DefaultSyncItems);

                // Call center gets the nurse's extras plus Callout, 22 items in total against the
                // nurse's 21; only the appended order differs.
                syncItems.AddRange(new[]
                {
                    DataItem.Callout, DataItem.Order, DataItem.OrderRefund, DataItem.Payment, DataItem.Duty, DataItem.Users
                });

                return syncItems;
            }
        }

        public static List<DataItem> GetNurseSyncItems
        {
            get
            {
                var syncItems = new List<DataItem>(DefaultSyncItems);

                syncItems.AddRange(new[]
                {
                    DataItem.Users, DataItem.Payment, DataItem.Duty, DataItem.OrderRefund, DataItem.Order
                });

                return syncItems;
            }
        }

        /// <summary>
        /// These 16 items are common to every non-empty cabinet list. A new list is returned on
        /// each read, so the copies made in the getters never share storage.
        /// </summary>
        static List<DataItem> DefaultSyncItems
        {
            get
            {
                return new List<DataItem>
                {
                    DataItem.Profile, DataItem.Patients, DataItem.OfflineData,
                    DataItem.Doctors,
                    DataItem.Clinics, DataItem.Regions, DataItem.Cities,
                    DataItem.Companies, DataItem.Departments, DataItem.PrinovexLocations,
                    DataItem.Discounts, DataItem.Services, DataItem.DepartmentServiceInfo,
                    DataItem.Materials, DataItem.ServiceCategories, DataItem.MaterialCategories
                };
            }
        }
    }
}
