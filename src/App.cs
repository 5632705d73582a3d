/*
 * Sets up the MvvmCross application: registers services in the container, connects two services as
 * observers of the notification service, chooses the start object, and maps server command names
 * to update handlers. The order in Initialize matters, because every later step resolves services
 * from the container, so the scan on the first line must run before anything else. Each handler is
 * keyed by the Name of a static command object and is created once here. That single instance is
 * then held by the locator service.
 */
using welbeTra.Core.Common.Network.WS.Abstractions;
using welbeTra.Core.Handlers;
using welbeTra.Core.Units.Callouts.API;
using welbeTra.Core.Units.Doctors.API;
using welbeTra.Core.Units.Patients.API;
using welbeTra.Core.Units.Regions.API;
using welbeTra.Core.Units.Cities.API;
using welbeTra.Core.Units.Clinics.API;
using welbeTra.Core.Units.Companies.API;
using welbeTra.Core.Units.Departments.API;
using welbeTra.Core.Units.Users.API;
using welbeTra.Core.Units.Discounts.API;
using welbeTra.Core.Units.Services.API;
using welbeTra.Core.Units.Materials.API;
using welbeTra.Core.Units.Orders.API;
using welbeTra.Core.Units.Payments.API;
using welbeTra.Core.Units.OrderRefunds.API;
using welbeTra.Core.Units.Reports.API;
using welbeTra.Core.Units.WorkSchedules.API;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using MvvmCross.Platform.IoC;

namespace welbeTra.Core
{
    public class App : MvxApplication
    {
        public override void Initialize()
        {
            // Scans the creatable types of this application's assembly, since CreatableTypes()
            // defaults to it. Each type whose name ends in "Service" is registered under all of
            // its interfaces. Lazy singletons are built on their first resolve and then shared.
            CreatableTypes().EndingWith("Service").AsInterfaces().RegisterAsLazySingleton();
            RegisterObservers();
            // Builds AppStart right away, filling its constructor parameters from the container.
            // This only works because the services it needs were registered on the line above.
            Mvx.ConstructAndRegisterSingleton<IMvxAppStart, AppStart>();
            // Hands the constructed start object to MvvmCross, which calls Start when the app is
            // launched.
            RegisterAppStart(Mvx.Resolve<IMvxAppStart>());
            RegisterHandlers();
        }

        private void RegisterObservers()
        {
            var notificationObservableService = Mvx.Resolve<INotificationObservableService>();
            // Explicit casts: if a resolved service does not also implement INotificationObserver,
            // this throws InvalidCastException during startup.
            notificationObservableService.SetObserver((INotificationObserver)Mvx.Resolve<IResponseHandlerHubService>());
            notificationObservableService.SetObserver((INotificationObserver)Mvx.Resolve<IServerRequestQueueService>());
        }

        private void RegisterHandlers()
        {
            // Each registration pairs a command's Name string with a handler instance, so the keys
            // must match the names the server sends.
            var handlerLocatorService = Mvx.Resolve<IHandlerLocatorService>();
            handlerLocatorService.RegisterHandler(PatientsApiCommand.OnUpdatePatient.Name, new UpdatePatientHandler());
            handlerLocatorService.RegisterHandler(DoctorsApiCommand.OnUpdateDoctor.Name, new UpdateDoctorHandler());
            handlerLocatorService.RegisterHandler(ClinicsApiCommand.OnUpdateClinic.Name, new UpdateClinicHandler());
            handlerLocatorService.RegisterHandler(RegionsApiCommand.OnUpdateRegion.Name, new UpdateRegionHandler());
            handlerLocatorService.RegisterHandler(CitiesApiCommand.OnUpdateCity.Name, new UpdateCityHandler());
            handlerLocatorService.RegisterHandler(CompanyApiCommand.OnUpdateCompany.Name, new UpdateCompanyHandler());
            handlerLocatorService.RegisterHandler(DepartmentsApiCommand.OnUpdateDepartment.Name, new UpdateDepartmentHandler());
            handlerLocatorService.RegisterHandler(UserApiCommand.OnUpdateUser.Name, new UpdateUserHandler());
            handlerLocatorService.RegisterHandler(DiscountsApiCommand.OnUpdateDiscount.Name, new UpdateDiscountHandler());
            handlerLocatorService.RegisterHandler(ServicesApiCommand.OnUpdateService.Name, new UpdateServiceHandler());
            handlerLocatorService.RegisterHandler(MaterialsApiCommand.OnUpdateMaterial.Name, new UpdateMaterialHandler());
            handlerLocatorService.RegisterHandler(MaterialCategoriesApiCommand.OnUpdateMaterialCategory.Name, new UpdateMaterialCategoryHandler());
            handlerLocatorService.RegisterHandler(ServiceCategoriesApiCommand.OnUpdateServiceCategory.Name, new UpdateServiceCategoryHandler());
            handlerLocatorService.RegisterHandler(OrderApiCommand.OnUpdateOrder.Name, new UpdateOrderHandler());
            handlerLocatorService.RegisterHandler(PaymentApiCommand.OnUpdatePayment.Name, new UpdatePaymentHandler());
            handlerLocatorService.RegisterHandler(OrderRefundsApiCommand.OnUpdateOrderRefund.Name, new UpdateOrderRefundHandler());
            handlerLocatorService.RegisterHandler(ReportsApiCommand.OnUpdateDailyDepartmentEarning.Name, new UpdateDailyEarningHandler());
            handlerLocatorService.RegisterHandler(WorkScheduleApiCommand.UpdateWorkSchedules.Name, new UpdateWorkScheduleHandler());
            handlerLocatorService.RegisterHandler(CalloutsApiCommand.UpdateCallout.Name, new UpdateCalloutHandler());
            // Uses the same ServicesApiCommand class as the earlier service handler, but with a
            // different command, so the two keys are distinct.
            handlerLocatorService.RegisterHandler(ServicesApiCommand.OnUpdateDepartmentServicesInfo.Name, new UpdateDepartmentServiceInfoHandler());
        }
    }
}
