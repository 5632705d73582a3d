/*
 * Gathers one sync service per stored entity kind, and per link between two entity kinds, behind a
 * single interface. Code that applies server data to the local store can then reach each table's
 * write operations through one injected object instead of many. Every member is a read-only
 * property that returns an interface; the only write contracts shown here are the address and
 * patient-address services, which offer delete and insert-or-update. The interface itself sets no
 * order between these services.
 */
using welbeTra.Core.Units.Addresses.Services.Abstractions;
using welbeTra.Core.Units.Discounts.Services.Abstractions;
using welbeTra.Core.Units.Users.Services.Abstractions;
using welbeTra.Core.Units.Departments.Services.Abstractions;
using welbeTra.Core.Units.Cities.Services.Abstractions;
using welbeTra.Core.Units.Callouts.Services.Abstractions;
using welbeTra.Core.Units.Clinics.Services.Abstractions;
using welbeTra.Core.Units.Companies.Services.Abstractions;
using welbeTra.Core.Units.Doctors.Services.Abstractions;
using welbeTra.Core.Units.Materials.Services.Abstractions;
using welbeTra.Core.Units.Orders.Services.Abstractions;
using welbeTra.Core.Units.OrderRefunds.Services.Abstractions;
using welbeTra.Core.Units.Patients.Services.Abstractions;
using welbeTra.Core.Units.Duties.Services.Abstractions;
using welbeTra.Core.Units.Regions.Services;
using welbeTra.Core.Units.Regions.Services.Abstractions;
using welbeTra.Core.Units.Services.Services.Abstractions;
using welbeTra.Core.Units.Payments.Services.Abstractions;

namespace welbeTra.Core.Common.Database.Abstractions
{
	public interface ISyncDataContextService
	{
		IPatientEntitySyncService PatientEntitySyncService { get; }
		IRelationshipEntitySyncService RelationshipEntitySyncService { get; }
		IDoctorsEntitySyncService DoctorsEntitySyncService { get; }
		IRegionsEntitySyncService RegionsEntitySyncService { get; }
		IClinicsEntitySyncService ClinicsEntitySyncService { get; }
		ICompanyEntitySyncService CompanyEntitySyncService { get; }
		ICitiesEntitySyncService CitiesEntitySyncService { get; }
		IServiceZoneEntitySyncService ServiceZoneEntitySyncService { get; }
		IUserAddressEntitySyncService UserAddressEntitySyncService { get; }
		IUserDepartmentEntitySyncService UserDepartmentEntitySyncService { get; }
		IUsersEntitySyncService UsersEntitySyncService { get; }
		IDiscountsEntitySyncService DiscountsEntitySyncService { get; }
		/// <summary>
		/// Link-table services such as discount-to-department and discount-to-service sit beside
		/// the services for the entities they join, so each side and the link are written through
		/// separate members.
		/// </summary>
		IDiscountDepartmentEntitySyncService DiscountDepartmentEntitySyncService { get; }
		IDiscountServiceEntitySyncService DiscountServiceEntitySyncService { get; }
		IServicesEntitySyncService ServicesEntitySyncService { get; }
		IDepartmentServiceInfoEntitySyncService DepartmentServiceInfoEntitySyncService { get; }
		IMaterialsEntitySyncService MaterialsEntitySyncService { get; }
		IDutiesEntitySyncService	DutiesEntitySyncService { get; }
		ICalloutEntitySyncService CalloutEntitySyncService { get; }
		IOrderEntitySyncService OrderEntitySyncService { get; }
		IOrderServiceEntitySyncService OrderServiceEntitySyncService { get; }
		IOrderQuestionEntitySyncService OrderQuestionEntitySyncService { get; }
		IOrderTubeEntitySyncService OrderTubeEntitySyncService { get; }
		IOrderRefundEntitySyncService OrderRefundEntitySyncService { get; }
		IServiceCategoriesEntitySyncService ServiceCategoriesEntitySyncService { get; }
		IMaterialCategoriesEntitySyncService MaterialCategoriesEntitySyncService { get; }
		IDoctorClinicsEntitySyncService DoctorClinicsEntitySyncService { get; }
		IDepartmentEntitySyncService DepartmentEntitySyncService { get; }
		IUserProfilesEntitySyncService UserProfilesEntitySyncService { get; }
		IServiceComponentEntitySyncService ServiceComponentEntitySyncService { get; }
		IPaymentEntitySyncService PaymentEntitySyncService { get; }
		IDepartmentCitiesEntitySyncService DepartmentCitiesEntitySyncService { get; }
		ICalloutOrderEntitySyncService CalloutOrderEntitySyncService { get; }
		ICalloutServiceEntitySyncService CalloutServiceEntitySyncService { get; }

		/// <summary>
		/// Address rows and the patient-to-address links are separate services.
		/// AddressEntitySyncService deletes by address ids. PatientAddressEntitySyncService deletes
		/// by patient ids, or removes one address's links for chosen patients.
		/// </summary>
		IAddressEntitySyncService AddressEntitySyncService { get; }

		IPatientAddressEntitySyncService PatientAddressEntitySyncService { get; }

        /// <summary>
        /// This is the last member, and the only one combining three entity names in one link.
        /// </summary>
        IMaterialDepartmentServiceEntitySyncService MaterialDepartmentServiceEntitySyncService { get; }
    }
}
