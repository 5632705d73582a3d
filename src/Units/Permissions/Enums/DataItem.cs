/*
 * Kinds of data with explicit values 0 through 23, so each number stays fixed even if members are
 * reordered. IPermissionService uses this type for SyncItems and CanEditData.
 */
namespace welbeTra.Core.Units.Permissions.Enums
{
	public enum DataItem
    {
        Profile = 0,

        Patients = 1,

        OfflineData = 2,

        Doctors = 3,

        Clinics = 4,

        Regions = 5,

        Cities = 6,

        Companies = 7,

        Departments = 8,

        PrinovexLocations = 9,

        Users = 10,

        Discounts = 11,

        Services = 12,

        DepartmentServiceInfo = 13,

        Materials = 14,

        ServiceCategories = 15,

        MaterialCategories = 16,

        Callout = 17,

        Order = 18,

        OrderRefund = 19,

        Payment = 20,

        Duty = 21,

        MoneyTransfer = 22,

        MaterialTransfer = 23
	}
}
