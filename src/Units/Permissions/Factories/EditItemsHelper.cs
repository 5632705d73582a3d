/*
 * Decides whether a role may edit a kind of data item, using one fixed table per role. CanEditItem
 * picks the role's table in a switch and returns that table's flag for the item. An item with no
 * entry in the table, or a role with no case, gives false, so leaving an item out works the same
 * as listing it as false. The tables are static fields, filled once when the type is initialized
 * and shared by every caller.
 */
using System.Collections.Generic;
using welbeTra.Core.Units.Permissions.Enums;
using welbeTra.Core.Units.Users.Enums;

namespace welbeTra.Core.Units.Permissions.Factories
{
    public static class EditItemsHelper
	{
        /// <summary>
        /// Example: (DataItem.Payment, RoleEnum.Nurse) finds true in the nurse table, while
        /// (DataItem.Users, RoleEnum.Nurse) finds no entry and returns false.
        /// </summary>
        public static bool CanEditItem(DataItem item, RoleEnum role)
        {
            // Only read after a TryGetValue that succeeded, because every failed lookup returns
            // before reaching the end.
            bool canEdit;

            switch (role)
            {
                case RoleEnum.Administrator:
                    // A false from TryGetValue means the item has no entry for this role, which is
                    // treated as no edit right.
                    if (!_administratorEditItems.TryGetValue(item, out canEdit))
                        return false;
                    break;
                case RoleEnum.CallCenterManager:
                    if (!_callCenerManagerEditItems.TryGetValue(item, out canEdit))
                        return false;
                    break;
                case RoleEnum.Director:
                    if (!_directorEditItems.TryGetValue(item, out canEdit))
                        return false;
                    break;
                case RoleEnum.HeadOfCallCenter:
                    if (!_headOfCallCenterEditItems.TryGetValue(item, out canEdit))
                        return false;
                    break;
                case RoleEnum.RegionalManager:
                    if (!_regionalManagerEditItems.TryGetValue(item, out canEdit))
                        return false;
                    break;
                case RoleEnum.Nurse:
                    if (!_nurceEditItems.TryGetValue(item, out canEdit))
                        return false;
                    break;
                // Any RoleEnum value without its own case is denied for every item.
                default:
                    return false;
            }

            // Holds the stored flag, which can itself be false for items the table lists
            // explicitly.
            return canEdit;
        }

        /// <summary>
        /// Nurses may edit patients, doctors, clinics, orders, refunds, payments and duty. Users,
        /// Callout, MoneyTransfer and MaterialTransfer have no entry, so lookups for them return
        /// false.
        /// </summary>
        private static Dictionary<DataItem, bool> _nurceEditItems = new Dictionary<DataItem, bool>
        {
            { DataItem.Patients, true },
            { DataItem.Doctors, true },
            { DataItem.Clinics, true },
            { DataItem.Regions, false },
            { DataItem.Cities, false },
			{ DataItem.Companies, false },
			{ DataItem.Departments, false },
            { DataItem.Discounts, false },
            { DataItem.Services, false },
            { DataItem.Materials, false },
            { DataItem.Order, true},
            { DataItem.OrderRefund, true},
            { DataItem.Payment, true},
            { DataItem.Duty, true },
        };

        /// <summary>
        /// Beyond patients, doctors and clinics, regional managers may edit users and both transfer
        /// kinds. Every order, payment and duty item is false.
        /// </summary>
        private static Dictionary<DataItem, bool> _regionalManagerEditItems = new Dictionary<DataItem, bool>
        {
            { DataItem.Patients, true },
            { DataItem.Doctors, true },
            { DataItem.Clinics, true },
            { DataItem.Regions, false },
            { DataItem.Cities, false },
			{ DataItem.Companies, false },
			{ DataItem.Departments, false },
			{ DataItem.Users, true },
            { DataItem.Discounts, false },
            { DataItem.Services, false },
            { DataItem.Materials, false },
            { DataItem.Callout, false},
            { DataItem.Order, false},
            { DataItem.OrderRefund, false},
            { DataItem.Payment, false},
            { DataItem.Duty, false },
            { DataItem.MoneyTransfer, true },
            { DataItem.MaterialTransfer, true }
        };

        /// <summary>
        /// The only table with Callout set to true. It has no Payment, Duty, MoneyTransfer or
        /// MaterialTransfer entries, so those come out false.
        /// </summary>
        private static Dictionary<DataItem, bool> _callCenerManagerEditItems = new Dictionary<DataItem, bool>()
        {
            { DataItem.Patients, true },
            { DataItem.Doctors, true },
            { DataItem.Clinics, true },
            { DataItem.Regions, false },
            { DataItem.Cities, false },
			{ DataItem.Companies, false },
			{ DataItem.Departments, false },
			{ DataItem.Users, false },
            { DataItem.Discounts, false },
            { DataItem.Services, false },
            { DataItem.Materials, false },
            { DataItem.Callout, true},
            { DataItem.Order, true},
            { DataItem.OrderRefund, true }
		};

        /// <summary>
        /// Same as the regional manager table, except that Discounts is also editable.
        /// </summary>
        private static Dictionary<DataItem, bool> _headOfCallCenterEditItems = new Dictionary<DataItem, bool>()
        {
            { DataItem.Patients, true },
            { DataItem.Doctors, true },
            { DataItem.Clinics, true },
            { DataItem.Regions, false },
            { DataItem.Cities, false },
			{ DataItem.Companies, false },
			{ DataItem.Departments, false },
			{ DataItem.Users, true },
            { DataItem.Discounts, true},
            { DataItem.Services, false },
            { DataItem.Materials, false },
            { DataItem.Callout, false },
            { DataItem.Order, false},
            { DataItem.OrderRefund, false},
            { DataItem.Payment, false},
            { DataItem.Duty, false },
            { DataItem.MoneyTransfer, true },
            { DataItem.MaterialTransfer, true }
        };

        /// <summary>
        /// Extends the head of call center rights with Services and Materials. Callout, order,
        /// payment and duty items stay false.
        /// </summary>
        private static Dictionary<DataItem, bool> _directorEditItems = new Dictionary<DataItem, bool>()
        {
            { DataItem.Patients, true },
            { DataItem.Doctors, true },
            { DataItem.Clinics, true },
            { DataItem.Regions, false },
            { DataItem.Cities, false },
			{ DataItem.Companies, false },
			{ DataItem.Departments, false },
			{ DataItem.Users, true },
            { DataItem.Discounts, true},
            { DataItem.Services, true},
            { DataItem.Materials, true},
            { DataItem.Callout, false},
            { DataItem.Order, false},
            { DataItem.OrderRefund, false},
            { DataItem.Payment, false},
            { DataItem.Duty, false },
            { DataItem.MoneyTransfer, true },
            { DataItem.MaterialTransfer, true }
        };

        /// <summary>
        /// Every reference-data item, from regions to materials, is editable, as are both transfer
        /// kinds. Callout, Order, OrderRefund, Payment and Duty are explicitly false.
        /// </summary>
        private static Dictionary<DataItem, bool> _administratorEditItems = new Dictionary<DataItem, bool>()
        {
            { DataItem.Patients, true },
            { DataItem.Doctors, true },
            { DataItem.Clinics, true },
            { DataItem.Regions, true },
            { DataItem.Cities, true },
			{ DataItem.Companies, true },
			{ DataItem.Departments, true },
			{ DataItem.Users, true },
            { DataItem.Discounts, true},
            { DataItem.Services, true},
            { DataItem.Materials, true},
            { DataItem.Callout, false},
            { DataItem.Order, false},
            { DataItem.OrderRefund, false},
            { DataItem.Payment, false},
            { DataItem.Duty, false },
            { DataItem.MoneyTransfer, true },
            { DataItem.MaterialTransfer, true }
        };
    }
}
