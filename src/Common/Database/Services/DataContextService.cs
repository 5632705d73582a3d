/*
 * Collects the core's entity repositories behind IDataContextService and builds them all in one
 * constructor from a single ISqliteConnectionService. Every repository and the query wrapper
 * receive that same connection instance. Callers reach data by picking the property for the entity
 * they need, not by constructing repositories themselves. The properties are get-only and assigned
 * only in the constructor, so the set of repositories is fixed for the life of the instance.
 * Adding a repository means declaring a property and assigning it in the constructor; a get-only
 * property that is never assigned stays null.
 */
using welbeTra.Core.Common.Database.Abstractions;
using welbeTra.Core.Common.Database.Repositories;
using welbeTra.Core.Units.Doctors.Entities;
using welbeTra.Core.Units.Doctors.Repositories;
using welbeTra.Core.Units.Patients.Entities;
using welbeTra.Core.Units.Patients.Repositories;
using welbeTra.Core.Units.Regions.Entities;
using welbeTra.Core.Units.Regions.Repositories;
using welbeTra.Core.Units.Cities.Entities;
using welbeTra.Core.Units.Cities.Repositories;
using welbeTra.Core.Units.Clinics.Entities;
using welbeTra.Core.Units.Clinics.Repositories;
using welbeTra.Core.Units.Companies.Entities;
using welbeTra.Core.Units.Companies.Repositories;
using welbeTra.Core.Units.Departments.Entities;
using welbeTra.Core.Units.Departments.Repositories;
using welbeTra.Core.Units.Users.Repositories;
using welbeTra.Core.Units.Users.Entities;
using welbeTra.Core.Units.Discounts.Entities;
using welbeTra.Core.Units.Discounts.Repositories;
using welbeTra.Core.Units.Services.Entities;
using welbeTra.Core.Units.Services.Repositories;
using welbeTra.Core.Units.Materials.Entities;
using welbeTra.Core.Units.Materials.Repositories;
using welbeTra.Core.Units.Duties.Entities;
using welbeTra.Core.Units.Duties.Repositories;
using welbeTra.Core.Units.Callouts.Entities;
using welbeTra.Core.Units.Callouts.Repositories;
using welbeTra.Core.Units.Orders.Entities;
using welbeTra.Core.Units.Orders.Repositories;
using welbeTra.Core.Units.OrderRefunds.Entities;
using welbeTra.Core.Units.OrderRefunds.Repositories;
using welbeTra.Core.Units.OfflineData.Entities;
using welbeTra.Core.Units.OfflineData.Repositories;
using welbeTra.Core.Units.Payments.Entities;
using welbeTra.Core.Units.Payments.Repositories;
using welbeTra.Core.Units.Addresses.Entities;
using welbeTra.Core.Units.Addresses.Repositories;

namespace welbeTra.Core.Common.Database.Services
{
    /// <summary>
    /// Declared with no access modifier, so it is internal; code outside this assembly can reach it
    /// only through IDataContextService.
    /// </summary>
    class DataContextService : IDataContextService
    {
        /// <summary>
        /// The same connection instance that is handed to every repository and to the query wrapper
        /// below.
        /// </summary>
        private readonly ISqliteConnectionService _connection;

        /// <summary>
        /// Each property is typed as IRepository&lt;T&gt; while the constructor assigns a concrete
        /// class. Callers therefore see only the generic repository contract for each entity, and
        /// one instance per entity is shared by everyone using this service.
        /// </summary>
        public IRepository<PatientEntity> PatientRepository { get; }

        public IRepository<RelationshipEntity> RelationshipRepository { get; }

        public IRepository<DoctorEntity> DoctorsRepository { get; }

        public IRepository<DoctorClinicEntity> DoctorClinicsRepository { get; }

        public IRepository<RegionEntity> RegionsRepository { get; }

        public IRepository<CityEntity> CitiesRepository { get; }

        public IRepository<ClinicEntity> ClinicsRepository { get; }

        public IRepository<CompanyEntity> CompaniesRepository { get; }

        public IRepository<DepartmentEntity> DepartmentsRepository { get; }

        public IRepository<ServiceZoneEntity> ServiceZonesRepository { get; }
        public IRepository<UserAddressEntity> UserAddressesRepository { get; }
        public IRepository<UserDepartmentEntity> UserDepartmentsRepository { get; }
        public IRepository<UserEntity> UsersRepository { get; }

        public IRepository<DiscountEntity> DiscountsRepository { get; }
        /// <summary>
        /// The property name is used as it stands; the constructor fills it with a
        /// DiscountDepartmentsRepository, so trace the class by that name.
        /// </summary>
        public IRepository<DiscountDepartmentEntity> DiscountDepartmensRepository { get; }
        public IRepository<DiscountServiceEntity> DiscountServicesRepository { get; }

        public IRepository<ServiceEntity> ServicesRepository { get; }

        public IRepository<DepartmentServiceInfoEntity> DepartmentServiceInfoRepository { get; }

        public IRepository<MaterialEntity> MaterialsRepository { get; }

        public IRepository<DutyEntity> DutyRepository { get; }

        public IRepository<CalloutEntity> CalloutsRepository { get; }

        public IRepository<OrderEntity> OrdersRepository { get; }

        public IRepository<OrderServiceEntity> OrdersServicesRepository { get; }

        public IRepository<OrderTubeEntity> OrdersTubesRepository { get; }
        public IRepository<OrderQuestionEntity> OrdersQuestionsRepository { get; }

        public IRepository<OrderRefundEntity> OrderRefundsRepository { get; }

        public IRepository<ServiceCategoryEntity> ServiceCategoriesRepository { get; }

        public IRepository<MaterialCategoryEntity> MaterialCategoriesRepository { get; }

        public IRepository<OfflineRequestEntity> OfflineRequestsRepository { get; }

        public IRepository<MaterialDepartmentServiceEntity> MaterialDepartmentServiceRepository { get; }


        public IRepository<UserProfileEntity> UserProfilesRepository { get; }

        /// <summary>
        /// Holds a PaymentsRepository instance; the property name and the class name differ by one
        /// letter.
        /// </summary>
        public IRepository<PaymentEntity> PaymentRepository { get; }

        public IRepository<ServiceComponentEntity> ServiceComponentRepository { get; }

        public IRepository<DepartmentCityEntity> DepartmentCitiesRepository { get; }

        /// <summary>
        /// Not tied to a single entity type, but built on the same connection as the repositories,
        /// so work through it and through them goes to one connection service.
        /// </summary>
        public IQueryWrapper QueryWrapper { get; }


        public IRepository<CalloutOrderEntity> CalloutOrdersRepository { get; }


        public IRepository<CalloutServiceEntity> CalloutServiceRepository { get; }


        public IRepository<AddressEntity> AddressRepository { get; }

        public IRepository<PatientAddressEntity> PatientAddressRepository { get; }

        /// <summary>
        /// No null check is made; whatever connection is passed, including null, is handed
        /// unchanged to each repository and to the query wrapper.
        /// </summary>
        public DataContextService(ISqliteConnectionService connection)
        {
            _connection = connection;
            // Each line builds one repository from the connection alone, and no repository is
            // given another one here. The lines therefore depend on each other only in the order
            // their constructors run.
            DoctorClinicsRepository = new DoctorClinicsRepository(connection);
            PatientRepository = new PatientRepository(connection);
            RelationshipRepository = new RelationshipRepository(connection);
            DoctorsRepository = new DoctorsRepository(connection);
            RegionsRepository = new RegionsRepository(connection);
            CitiesRepository = new CitiesRepository(connection);
            ClinicsRepository = new ClinicsRepository(connection);
            CompaniesRepository = new CompaniesRepository(connection);
            DepartmentsRepository = new DepartmentsRepository(connection);
            ServiceZonesRepository = new ServiceZonesRepository(connection);
            UserAddressesRepository = new UserAddressesRepository(connection);
            UserDepartmentsRepository = new UserDepartmentsRepository(connection);
            UsersRepository = new UsersRepository(connection);
            DiscountsRepository = new DiscountsRepository(connection);
            // Assigns the DiscountDepartmentsRepository class to the DiscountDepartmensRepository
            // property.
            DiscountDepartmensRepository = new DiscountDepartmentsRepository(connection);
            DiscountServicesRepository = new DiscountServicesRepository(connection);
            ServicesRepository = new ServicesRepository(connection);
            DepartmentServiceInfoRepository = new DepartmentServiceInfoRepository(connection);
            MaterialsRepository = new MaterialsRepository(connection);
            DutyRepository = new DutyRepository(connection);
            OrdersRepository = new OrdersRepository(connection);
            OrdersServicesRepository = new OrdersServicesRepository(connection);
            OrdersTubesRepository = new OrdersTubesRepository(connection);
            OrdersQuestionsRepository = new OrdersQuestionsRepository(connection);
            OrderRefundsRepository = new OrderRefundsRepository(connection);
            ServiceCategoriesRepository = new ServiceCategoriesRepository(connection);
            CalloutsRepository = new CalloutsRepository(connection);
            MaterialCategoriesRepository = new MaterialCategoriesRepository(connection);
            OfflineRequestsRepository = new OfflineRequestsRepository(connection);
            MaterialDepartmentServiceRepository = new MaterialDepartmentServiceRepository(connection);
            UserProfilesRepository = new UserProfilesRepository(connection);
            // The concrete class is PaymentsRepository, stored under the PaymentRepository
            // property.
            PaymentRepository = new PaymentsRepository(connection);
            ServiceComponentRepository = new ServiceComponentRepository(connection);
            DepartmentCitiesRepository = new DepartmentCitiesRepository(connection);
            CalloutOrdersRepository = new CalloutOrdersRepository(connection);
            CalloutServiceRepository = new CalloutServiceRepository(connection);
            AddressRepository = new AddressRepository(connection);
            PatientAddressRepository = new PatientAddressRepository(connection);

            // Built last, from the same connection used by every repository above.
            QueryWrapper = new QueryWrapper(connection);
        }
    }
}
