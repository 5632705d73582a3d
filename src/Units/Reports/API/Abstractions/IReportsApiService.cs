/*
 * Declares async API calls that request reports. Daily earnings come back as a
 * GetDailyEarningsResponse. Every other call sends a typed request object and gets back only a
 * ResponseStatus inside a TryApiResult. Several reports come in simple and detailed pairs that
 * share one request type: orders, doctors, money transfers by departments, nurses and services.
 * Cashboxes, transfers by company, discount types and patients have a single call each.
 */
using System.Threading.Tasks;
using welbeTra.Core.Common.Models;
using welbeTra.Core.Common.Network.Rest.Enums;
using welbeTra.Core.Units.Reports.DTO;

namespace welbeTra.Core.Units.Reports.API.Abstractions
{
    public interface IReportsApiService
    {
        Task<TryApiResult<GetDailyEarningsResponse>> GetDailyEarnings();

        Task<TryApiResult<ResponseStatus>> GetOrderSimpleReportToMail(GetOrderReportToMailData data);

        Task<TryApiResult<ResponseStatus>> GetOrderReportToMail(GetOrderReportToMailData data);

        Task<TryApiResult<ResponseStatus>> GetDoctorSimpleReportToMail(GetDoctorReportToMailData data);

        Task<TryApiResult<ResponseStatus>> GetDoctorReportToMail(GetDoctorReportToMailData data);

        Task<TryApiResult<ResponseStatus>> GetCashboxesToEmail(GetCashboxesReportToMailData data);

        Task<TryApiResult<ResponseStatus>> GetMoneyTransfersReportByCompany(GetMoneyTransfersReportByCompany data);

        /// <summary>
        /// Shares its request type with GetMoneyTransfersReportByDepartments below, so one request
        /// object can serve either variant.
        /// </summary>
        Task<TryApiResult<ResponseStatus>> GetSimpleMoneyTransfersReportByDepartments(GetMoneyTransfersReportByDepartments data);

        Task<TryApiResult<ResponseStatus>> GetMoneyTransfersReportByDepartments(GetMoneyTransfersReportByDepartments data);

        Task<TryApiResult<ResponseStatus>> GetNurceReportToMail(GetNurceReportData data);

        Task<TryApiResult<ResponseStatus>> GetNurceDetailReportToMail(GetNurceReportData data);

        Task<TryApiResult<ResponseStatus>> GetDiscountTypesReportToMail(GetDiscountTypesReportToMailData data);

        /// <summary>
        /// Services report by mail, simple or grouped by creator.
        /// </summary>
        Task<TryApiResult<ResponseStatus>> GetServicesReportToMail(GetServicesReportToMailData data);

        /// <summary>
        /// Takes the same GetServicesReportToMailData as GetServicesReportToMail, so one request
        /// object can feed either call.
        /// </summary>
        Task<TryApiResult<ResponseStatus>> GetServicesDetailReportToMail(GetServicesReportToMailData data);

        Task<TryApiResult<ResponseStatus>> GetPatientsReportToMail(GetPatientsReportToMailData data);
    }
}
