/*
 * Declares awaitable server fetches for one order-result file and a set of report files. The order
 * result arrives as TryResult<FileResponse> and every report as TryResult<FileReportResult>, so
 * callers unwrap the same kind of wrapper for each report. Reports with a simple or detail variant
 * take the same request type as their counterpart, so one built request can feed either call.
 */
using System.Threading.Tasks;
using welbeTra.Core.Common.Models;
using welbeTra.Core.Common.Models.DTO;
using welbeTra.Core.Units.Reports.DTO;

namespace welbeTra.Core.Common.Abstractions
{
    public interface IFilesFetchService
    {
		/// <summary>
		/// Needs only the order id string, unlike the report calls, which each take a request
		/// object.
		/// </summary>
		Task<TryResult<FileResponse>> AttemptGetOrderResultFromServer(string orderId);

        Task<TryResult<FileReportResult>> AttemptGetSimpleDoctorReportFromServer(
            GetDoctorReportData simpleDoctorReportData);

		Task<TryResult<FileReportResult>> AttemptGetDoctorReportFromServer(
            GetDoctorReportData doctorReportData);

		Task<TryResult<FileReportResult>> AttemptGetSimpleOrderReportFromServer(
            GetOrderReportData simpleOrderReportData);

		Task<TryResult<FileReportResult>> AttemptGetOrderReportFromServer(
            GetOrderReportData orderReportData);
		
        Task<TryResult<FileReportResult>> GetCashboxesReport(GetCashboxesReportData data);

        /// <summary>
        /// This parameter type has no Data suffix; both department transfer reports below share one
        /// request type of their own.
        /// </summary>
        Task<TryResult<FileReportResult>> GetMoneyTransfersReportByCompany(GetMoneyTransfersReportByCompany data);

        Task<TryResult<FileReportResult>> GetSimpleMoneyTransfersReportByDepartments(GetMoneyTransfersReportByDepartments data);

        Task<TryResult<FileReportResult>> GetMoneyTransfersReportByDepartments(GetMoneyTransfersReportByDepartments data);

        Task<TryResult<FileReportResult>> GetNurceReport(GetNurceReportData data);

        Task<TryResult<FileReportResult>> GetNurceDetailReport(GetNurceReportData data);

        Task<TryResult<FileReportResult>> GetServicesReport(GetServicesReportData data);

        Task<TryResult<FileReportResult>> GetServicesDetailReport(GetServicesReportData data);

        Task<TryResult<FileReportResult>> GetPatientsReport(GetPatientsReportData data);

        Task<TryResult<FileReportResult>> GetCreditReport(GetCreditReportData data);

        Task<TryResult<FileReportResult>> GetDiscountTypesReport(GetDiscountTypesReportData data);
    }
}
