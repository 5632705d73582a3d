/*
 * Removes locally stored data through the data context service's repositories, either whole tables
 * or only old orders. CleanOldDocuments runs five raw SQL deletes one after another, so that rows
 * found through Orders go before Orders itself. The Delete helpers each clear whole tables grouped
 * by subject, CleanData joins all of them, and CleanDB adds reference tables on top of CleanData.
 * AuthorizationService calls CleanData at login when the previous user's departments differ from
 * the new profile's, and DeleteUsers otherwise.
 */
using System;
using System.Threading.Tasks;
using welbeTra.Core.Common.Database.Abstractions;
using welbeTra.Core.Helpers;
using welbeTra.Core.Settings;
using welbeTra.Core.Units.Authorization.Abstractions;

namespace welbeTra.Core.Units.Authorization.Services
{
    class DataCleanService : IDataCleanService
    {
        private readonly IDataContextService _dataContextService;

        /// <summary>
        /// Deletes payments of expired orders. An order is expired when the first parameter, the
        /// current time, minus its execution time plus WorkingDays times 86400000, reaches the
        /// second parameter, a day count, times 86400000. With 2 working days and a lifetime of 30,
        /// the order goes once the current time exceeds ExecutionDateTime by 32 times 86400000.
        /// </summary>
        private string _deleteOldOrderPayments =
            @"delete from Payments 
                                                    where Payments.Id in ( 
                                                    select PaymentId 
                                                    from Orders 
                                                    where ? - (Orders.ExecutionDateTime + Orders.WorkingDays*86400000) >= ?*86400000)";

        /// <summary>
        /// Uses the same expiry test, reaching refund payments through OrderRefunds. A refund whose
        /// order row is missing gets null order columns from the left join, so the comparison is
        /// not true and its payment stays.
        /// </summary>
        private string _deleteOldOrderRefundPayments =
            @"delete from Payments 
                                                        where Payments.Id in ( 
                                                        select orderRefund.PaymentId 
                                                        from OrderRefunds orderRefund
                                                        left join Orders orders on (orderRefund.OrderId = orders.Id)  
                                                        where ? - (orders.ExecutionDateTime + orders.WorkingDays*86400000) >= ?*86400000)";
        
        /// <summary>
        /// Deletes refunds of expired orders by order id, so it has to run before the Orders
        /// delete.
        /// </summary>
        private string _deleteOldOrderRefunds =
            @"delete from OrderRefunds 
                    where OrderRefunds.OrderId in ( 
                    select Id
					from Orders
					where ? - (Orders.ExecutionDateTime + Orders.WorkingDays*86400000) >= ?*86400000)";
        
        /// <summary>
        /// Deletes service lines of expired orders by order id, so it also has to run before the
        /// Orders delete.
        /// </summary>
        private string _deleteOldOrderServices =
            @"delete from OrderService 
                    where OrderService.OrderId in ( 
                    select Id
					from Orders
					where ? - (Orders.ExecutionDateTime + Orders.WorkingDays*86400000) >= ?*86400000)";
        
        /// <summary>
        /// Deletes the expired orders themselves, with the same two parameters as the statements
        /// above.
        /// </summary>
        private string _deleteOldOrders =
            @"delete from Orders 
                        where ? - (Orders.ExecutionDateTime + Orders.WorkingDays*86400000) >= ?*86400000";
       
        public DataCleanService(IDataContextService dataContextService)
        {
            _dataContextService = dataContextService;
        }

        /// <summary>
        /// Each statement is awaited before the next one starts, because the payment and child
        /// deletes select their rows through Orders. Running the Orders delete earlier would leave
        /// those rows unmatched. Every call binds the current UTC time and
        /// AppSettings.DocumentsLifeTimeInDays to the two placeholders, in that order.
        /// </summary>
        public async Task CleanOldDocuments()
        {
            await _dataContextService.PaymentRepository.ExecuteAsync(_deleteOldOrderPayments, DateConvertor.GetCurrentTimeInUtc, AppSettings.DocumentsLifeTimeInDays);
            await _dataContextService.PaymentRepository.ExecuteAsync(_deleteOldOrderRefundPayments, DateConvertor.GetCurrentTimeInUtc, AppSettings.DocumentsLifeTimeInDays);
            await _dataContextService.OrderRefundsRepository.ExecuteAsync(_deleteOldOrderRefunds, DateConvertor.GetCurrentTimeInUtc, AppSettings.DocumentsLifeTimeInDays);
            await _dataContextService.OrdersServicesRepository.ExecuteAsync(_deleteOldOrderServices, DateConvertor.GetCurrentTimeInUtc, AppSettings.DocumentsLifeTimeInDays);
            await _dataContextService.OrdersRepository.ExecuteAsync(_deleteOldOrders, DateConvertor.GetCurrentTimeInUtc, AppSettings.DocumentsLifeTimeInDays);
        }

        private Task DeleteCompanies()
        {
            return _dataContextService.CompaniesRepository.DeleteAllAsync();
        }
        
        private Task DeleteDepartments()
        {
            return _dataContextService.DepartmentsRepository.DeleteAllAsync();
        }

        /// <summary>
        /// Clears every user-related table concurrently. It is public because login calls it on its
        /// own when the previous user's departments still match.
        /// </summary>
        public Task DeleteUsers()
        {
            return Task.WhenAll(
                _dataContextService.UsersRepository.DeleteAllAsync(),
                _dataContextService.UserAddressesRepository.DeleteAllAsync(),
                _dataContextService.UserDepartmentsRepository.DeleteAllAsync(),
                _dataContextService.ServiceZonesRepository.DeleteAllAsync(),
                _dataContextService.UserProfilesRepository.DeleteAllAsync()
            );
        }

        private Task DeleteDiscounts()
        {
            return Task.WhenAll(
                _dataContextService.DiscountsRepository.DeleteAllAsync(),
                _dataContextService.DiscountDepartmensRepository.DeleteAllAsync(),
                _dataContextService.DiscountServicesRepository.DeleteAllAsync()
            );
        }

        private Task DeleteServices()
        {
            return Task.WhenAll(
                _dataContextService.ServicesRepository.DeleteAllAsync(),
                _dataContextService.DepartmentServiceInfoRepository.DeleteAllAsync(),
                _dataContextService.ServiceComponentRepository.DeleteAllAsync(),
                _dataContextService.MaterialDepartmentServiceRepository.DeleteAllAsync()
            );
        }

        private Task DeleteDocuments()
        {
            return Task.WhenAll(
                _dataContextService.OrdersRepository.DeleteAllAsync(),
                _dataContextService.OrderRefundsRepository.DeleteAllAsync(),
                _dataContextService.OrdersServicesRepository.DeleteAllAsync(),
                _dataContextService.DutyRepository.DeleteAllAsync(),
                _dataContextService.CalloutsRepository.DeleteAllAsync(),
                _dataContextService.PaymentRepository.DeleteAllAsync(),
                _dataContextService.CalloutsRepository.DeleteAllAsync()
            );
        }

        /// <summary>
        /// Runs CleanData together with deletes of reference tables such as cities, clinics and
        /// doctors. All of them start at once, and the returned task faults if any one fails.
        /// </summary>
        public Task CleanDB()
        {
            return Task.WhenAll(
                    CleanData(),
                    _dataContextService.CitiesRepository.DeleteAllAsync(),
                    _dataContextService.ClinicsRepository.DeleteAllAsync(),
                    _dataContextService.DoctorClinicsRepository.DeleteAllAsync(),
                    _dataContextService.DoctorsRepository.DeleteAllAsync(),
                    _dataContextService.MaterialCategoriesRepository.DeleteAllAsync(),
                    _dataContextService.MaterialsRepository.DeleteAllAsync(),
                    _dataContextService.OfflineRequestsRepository.DeleteAllAsync(),
                    _dataContextService.PatientRepository.DeleteAllAsync(),
                    _dataContextService.RegionsRepository.DeleteAllAsync(),
                    _dataContextService.RelationshipRepository.DeleteAllAsync(),
                    _dataContextService.ServiceCategoriesRepository.DeleteAllAsync(),
                    _dataContextService.ServiceZonesRepository.DeleteAllAsync()
                );
        }
        
        /// <summary>
        /// Starts all six Delete groups concurrently, with no order between tables, and completes
        /// once every one has finished.
        /// </summary>
        public Task CleanData()
        {
            return Task.WhenAll(
                DeleteCompanies(),
                DeleteDepartments(),
                DeleteUsers(),
                DeleteDiscounts(),
                DeleteServices(),
                DeleteDocuments()
            );
        }
    }
}
