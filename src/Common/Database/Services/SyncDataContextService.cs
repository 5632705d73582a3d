/*
 * Bundles the per-table sync services into one object, so a consumer takes a single
 * ISyncDataContextService instead of thirty-seven dependencies. The constructor only stores each
 * argument in the property of the same interface type and calls nothing on any service, so
 * building the context has no side effects and no order among the services. The properties are
 * get-only, so the set is fixed for the instance's lifetime. With no null check, a null argument
 * simply comes back null from its property. With no access modifier the class is internal and is
 * reached elsewhere only through its interface.
 */
using welbeTra.Core.Common.Database.Abstractions;
using welbeTra.Core.Units.Addresses.Services.Abstractions;
using welbeTra.Core.Units.Callouts.Services.Abstractions;
using welbeTra.Core.Units.Cities.Services.Abstractions;
using welbeTra.Core.Units.Clinics.Services.Abstractions;
using welbeTra.Core.Units.Companies.Services.Abstractions;
using welbeTra.Core.Units.Departments.Services.Abstractions;
using welbeTra.Core.Units.Discounts.Services.Abstractions;
using welbeTra.Core.Units.Doctors.Services.Abstractions;
using welbeTra.Core.Units.Duties.Services.Abstractions;
using welbeTra.Core.Units.Materials.Services.Abstractions;
using welbeTra.Core.Units.OrderRefunds.Services.Abstractions;
using welbeTra.Core.Units.Orders.Services.Abstractions;
using welbeTra.Core.Units.Patients.Services.Abstractions;
using welbeTra.Core.Units.Payments.Services.Abstractions;
using welbeTra.Core.Units.Regions.Services.Abstractions;
using welbeTra.Core.Units.Services.Services.Abstractions;
using welbeTra.Core.Units.Users.Services.Abstractions;

namespace welbeTra.Core.Common.Database.Services
{
    /// <summary>
    /// Holds one sync service per entity table. They come from the container, so anyone who asks
    /// for one of them directly shares the instance, and its lock, with this context.
    /// </summary>
    class SyncDataContextService : ISyncDataContextService
    {
        /// <summary>
        /// Each of these thirty-seven get-only properties is assigned once below and never
        /// replaced, so callers holding the context always get the same instances.
        /// </summary>
        public IPatientEntitySyncService PatientEntitySyncService { get; }

        public IRelationshipEntitySyncService RelationshipEntitySyncService { get; }

        public IDoctorsEntitySyncService DoctorsEntitySyncService { get; }

        public IRegionsEntitySyncService RegionsEntitySyncService { get; }

        public IClinicsEntitySyncService ClinicsEntitySyncService { get; }

        public ICompanyEntitySyncService CompanyEntitySyncService { get; }

        public ICitiesEntitySyncService CitiesEntitySyncService { get; }

        public IServiceZoneEntitySyncService ServiceZoneEntitySyncService { get; }

        public IUserAddressEntitySyncService UserAddressEntitySyncService { get; }

        public IUserDepartmentEntitySyncService UserDepartmentEntitySyncService { get; }

        public IUsersEntitySyncService UsersEntitySyncService { get; }

        public IDiscountsEntitySyncService DiscountsEntitySyncService { get; }

        public IDiscountDepartmentEntitySyncService DiscountDepartmentEntitySyncService { get; }

        public IDiscountServiceEntitySyncService DiscountServiceEntitySyncService { get; }

        public IServicesEntitySyncService ServicesEntitySyncService { get; }

        public IDepartmentServiceInfoEntitySyncService DepartmentServiceInfoEntitySyncService { get; }

        public IMaterialsEntitySyncService MaterialsEntitySyncService { get; }

        public IDutiesEntitySyncService DutiesEntitySyncService { get; }

        public ICalloutEntitySyncService CalloutEntitySyncService { get; }

        public IOrderEntitySyncService OrderEntitySyncService { get; }

        public IOrderServiceEntitySyncService OrderServiceEntitySyncService { get; }

        public IOrderQuestionEntitySyncService OrderQuestionEntitySyncService { get; }

        public IOrderTubeEntitySyncService OrderTubeEntitySyncService { get; }

        public IOrderRefundEntitySyncService OrderRefundEntitySyncService { get; }

        public IServiceCategoriesEntitySyncService ServiceCategoriesEntitySyncService { get; }

        public IMaterialCategoriesEntitySyncService MaterialCategoriesEntitySyncService { get; }

        public IDoctorClinicsEntitySyncService DoctorClinicsEntitySyncService { get; }

        public IDepartmentEntitySyncService DepartmentEntitySyncService { get; }

        public IUserProfilesEntitySyncService UserProfilesEntitySyncService { get; }

        public IServiceComponentEntitySyncService ServiceComponentEntitySyncService { get; }

        public IPaymentEntitySyncService PaymentEntitySyncService { get; }

        public IDepartmentCitiesEntitySyncService DepartmentCitiesEntitySyncService { get; }

        public ICalloutOrderEntitySyncService CalloutOrderEntitySyncService { get; }

        public ICalloutServiceEntitySyncService CalloutServiceEntitySyncService { get; }

        public IAddressEntitySyncService AddressEntitySyncService { get; }

        public IPatientAddressEntitySyncService PatientAddressEntitySyncService { get; }

        public IMaterialDepartmentServiceEntitySyncService MaterialDepartmentServiceEntitySyncService { get; }

        /// <summary>
        /// Adding a table's service takes three matching edits here: a property, a parameter and
        /// the assignment. A property left unassigned stays null without any error.
        /// </summary>
        public SyncDataContextService(
            IPatientEntitySyncService patientEntitySyncService,
            IRelationshipEntitySyncService relationshipEntitySyncService,
            IDoctorsEntitySyncService doctorsEntitySyncService,
            IRegionsEntitySyncService regionsEntitySyncService,
            IClinicsEntitySyncService clinicsEntitySyncService,
            ICompanyEntitySyncService companyEntitySyncService,
            ICitiesEntitySyncService citiesEntitySyncService,
            IServiceZoneEntitySyncService serviceZoneEntitySyncService,
            IUserAddressEntitySyncService userAddressEntitySyncService,
            IUserDepartmentEntitySyncService userDepartmentEntitySyncService,
            IUsersEntitySyncService usersEntitySyncService,
            IDiscountsEntitySyncService discountsEntitySyncService,
            IDiscountDepartmentEntitySyncService discountDepartmentEntitySyncService,
            IDiscountServiceEntitySyncService discountServiceEntitySyncService,
            IServicesEntitySyncService servicesEntitySyncService,
            IDepartmentServiceInfoEntitySyncService departmentServiceInfoEntitySyncService,
            IMaterialsEntitySyncService materialsEntitySyncService,
            IDutiesEntitySyncService dutiesEntitySyncService,
            ICalloutEntitySyncService calloutEntitySyncService,
            IOrderEntitySyncService orderEntitySyncService,
            IOrderServiceEntitySyncService orderServiceEntitySyncService,
            IOrderQuestionEntitySyncService orderQuestionEntitySyncService,
            IOrderTubeEntitySyncService orderTubeEntitySyncService,
            IOrderRefundEntitySyncService orderRefundEntitySyncService,
            IServiceCategoriesEntitySyncService serviceCategoriesEntitySyncService,
            IMaterialCategoriesEntitySyncService materialCategoriesEntitySyncService,
            IDoctorClinicsEntitySyncService doctorClinicsEntitySyncService,
            IDepartmentEntitySyncService departmentEntitySyncService,
            IUserProfilesEntitySyncService userProfilesEntitySyncService,
            IServiceComponentEntitySyncService serviceComponentEntitySyncService,
            IPaymentEntitySyncService paymentEntitySyncService,
            IDepartmentCitiesEntitySyncService departmentCitiesEntitySyncService,
            ICalloutOrderEntitySyncService calloutOrderEntitySyncService,
            ICalloutServiceEntitySyncService calloutServiceEntitySyncService,
            IAddressEntitySyncService addressEntitySyncService,
            IPatientAddressEntitySyncService patientAddressEntitySyncService,
            IMaterialDepartmentServiceEntitySyncService materialDepartmentServiceEntitySyncService)
        {
            // Each line pairs a parameter with the property of its own interface type, in the
            // order of the parameter list, which keeps a missing line easy to spot.
            PatientEntitySyncService = patientEntitySyncService;
            RelationshipEntitySyncService = relationshipEntitySyncService;
            DoctorsEntitySyncService = doctorsEntitySyncService;
            RegionsEntitySyncService = regionsEntitySyncService;
            ClinicsEntitySyncService = clinicsEntitySyncService;
            CompanyEntitySyncService = companyEntitySyncService;
            CitiesEntitySyncService = citiesEntitySyncService;
            ServiceZoneEntitySyncService = serviceZoneEntitySyncService;
            UserAddressEntitySyncService = userAddressEntitySyncService;
            UserDepartmentEntitySyncService = userDepartmentEntitySyncService;
            UsersEntitySyncService = usersEntitySyncService;
            DiscountsEntitySyncService = discountsEntitySyncService;
            DiscountDepartmentEntitySyncService = discountDepartmentEntitySyncService;
            DiscountServiceEntitySyncService = discountServiceEntitySyncService;
            ServicesEntitySyncService = servicesEntitySyncService;
            DepartmentServiceInfoEntitySyncService = departmentServiceInfoEntitySyncService;
            MaterialsEntitySyncService = materialsEntitySyncService;
            DutiesEntitySyncService = dutiesEntitySyncService;
            CalloutEntitySyncService = calloutEntitySyncService;
            OrderEntitySyncService = orderEntitySyncService;
            OrderServiceEntitySyncService = orderServiceEntitySyncService;
            OrderQuestionEntitySyncService = orderQuestionEntitySyncService;
            OrderTubeEntitySyncService = orderTubeEntitySyncService;
            OrderRefundEntitySyncService = orderRefundEntitySyncService;
            ServiceCategoriesEntitySyncService = serviceCategoriesEntitySyncService;
            MaterialCategoriesEntitySyncService = materialCategoriesEntitySyncService;
            DoctorClinicsEntitySyncService = doctorClinicsEntitySyncService;
            DepartmentEntitySyncService = departmentEntitySyncService;
            UserProfilesEntitySyncService = userProfilesEntitySyncService;
            ServiceComponentEntitySyncService = serviceComponentEntitySyncService;
            PaymentEntitySyncService = paymentEntitySyncService;
            DepartmentCitiesEntitySyncService = departmentCitiesEntitySyncService;
            CalloutOrderEntitySyncService = calloutOrderEntitySyncService;
            CalloutServiceEntitySyncService = calloutServiceEntitySyncService;
            AddressEntitySyncService = addressEntitySyncService;
            PatientAddressEntitySyncService = patientAddressEntitySyncService;
            MaterialDepartmentServiceEntitySyncService = materialDepartmentServiceEntitySyncService;
        }
    }
}
