/*
 * Central access to local storage: one IRepository<T> per stored entity type, 38 in all, plus an
 * IQueryWrapper for SQL whose rows are not bound to one repository. Callers pick the repository
 * that matches the entity they read or write. Several entity types named after two others, such as
 * DoctorClinicEntity or DiscountServiceEntity, have repositories of their own beside those of the
 * entities they name.
 */
using welbeTra.Core.Units.Addresses.Entities;
using welbeTra.Core.Units.Callouts.Entities;
using welbeTra.Core.Units.Cities.Entities;
using welbeTra.Core.Units.Clinics.Entities;
using welbeTra.Core.Units.Companies.Entities;
using welbeTra.Core.Units.Departments.Entities;
using welbeTra.Core.Units.Discounts.Entities;
using welbeTra.Core.Units.Doctors.Entities;
using welbeTra.Core.Units.Duties.Entities;
using welbeTra.Core.Units.Materials.Entities;
using welbeTra.Core.Units.OfflineData.Entities;
using welbeTra.Core.Units.OrderRefunds.Entities;
using welbeTra.Core.Units.Orders.Entities;
using welbeTra.Core.Units.Patients.Entities;
using welbeTra.Core.Units.Payments.Entities;
using welbeTra.Core.Units.Regions.Entities;
using welbeTra.Core.Units.Services.Entities;
using welbeTra.Core.Units.Users.Entities;

namespace welbeTra.Core.Common.Database.Abstractions
{
	/// <summary>
	/// With no access modifier this is internal, and it must stay so: a public interface cannot
	/// expose the internal IRepository&lt;T&gt; and IQueryWrapper types in its members.
	/// </summary>
	interface IDataContextService
    {
		IRepository<PatientEntity> PatientRepository { get; }

		IRepository<RelationshipEntity> RelationshipRepository { get; }

		IRepository<DoctorEntity> DoctorsRepository { get; }

        IRepository<DoctorClinicEntity> DoctorClinicsRepository { get; }

		IRepository<RegionEntity> RegionsRepository { get; }

		IRepository<ClinicEntity> ClinicsRepository { get; }

		IRepository<CompanyEntity> CompaniesRepository { get; }

		IRepository<DepartmentEntity> DepartmentsRepository { get; }

		IRepository<ServiceZoneEntity> ServiceZonesRepository { get; }

		IRepository<UserAddressEntity> UserAddressesRepository { get; }

		IRepository<UserDepartmentEntity> UserDepartmentsRepository { get; }

		IRepository<UserEntity> UsersRepository { get; }

		IRepository<CityEntity> CitiesRepository { get; }

		IRepository<PaymentEntity> PaymentRepository { get; }

		IRepository<DiscountEntity> DiscountsRepository { get; }

		IRepository<DiscountDepartmentEntity> DiscountDepartmensRepository { get; }

		IRepository<DiscountServiceEntity> DiscountServicesRepository { get; }

		IRepository<ServiceEntity> ServicesRepository { get; }

		IRepository<DepartmentServiceInfoEntity> DepartmentServiceInfoRepository { get; }

		IRepository<MaterialEntity> MaterialsRepository { get; }

		IRepository<DutyEntity> DutyRepository { get; }

		IRepository<CalloutEntity> CalloutsRepository { get; }

		/// <summary>
		/// Order data is split over separate repositories for orders, their services, tubes,
		/// questions and refunds, each holding its own entity type.
		/// </summary>
		IRepository<OrderEntity> OrdersRepository { get; }

		IRepository<OrderServiceEntity> OrdersServicesRepository { get; }

		IRepository<OrderTubeEntity> OrdersTubesRepository { get; }

		IRepository<OrderQuestionEntity> OrdersQuestionsRepository { get; }

		IRepository<OrderRefundEntity> OrderRefundsRepository { get; }

		IRepository<ServiceCategoryEntity> ServiceCategoriesRepository { get; }

		IRepository<MaterialCategoryEntity> MaterialCategoriesRepository { get; }

		IRepository<OfflineRequestEntity> OfflineRequestsRepository { get; }

		IRepository<MaterialDepartmentServiceEntity> MaterialDepartmentServiceRepository { get; }

		IRepository<UserProfileEntity> UserProfilesRepository { get; }

		IRepository<ServiceComponentEntity> ServiceComponentRepository { get; }

		IRepository<DepartmentCityEntity> DepartmentCitiesRepository { get; }

		/// <summary>
		/// Its QueryAsync&lt;T&gt; maps rows to any class T, for results that match no single
		/// repository entity.
		/// </summary>
		IQueryWrapper QueryWrapper { get; }
		
	 	/// <summary>
	 	/// Callouts have a repository for the callout entity itself and others for entities named
	 	/// after callout orders and services.
	 	/// </summary>
	 	IRepository<CalloutOrderEntity> CalloutOrdersRepository { get; }

        IRepository<CalloutServiceEntity> CalloutServiceRepository { get; }

        IRepository<AddressEntity> AddressRepository { get; }

        /// <summary>
        /// Addresses have their own repository, while user and patient address entities sit in
        /// separate ones.
        /// </summary>
        IRepository<PatientAddressEntity> PatientAddressRepository { get; }
	}
}
