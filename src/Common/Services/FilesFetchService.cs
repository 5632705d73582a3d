/*
 * Sends report and order-result requests to a private REST API and hands back the outcome. Each
 * method builds or forwards a request object and awaits one TryPostAsync call on the injected
 * service. The call names a command from OrderApiCommand or ReportsApiCommand and passes a numeric
 * string as its second argument. The TryApiResult is returned as a TryResult without inspection,
 * so callers must check success themselves. The only state is the injected service, and no call
 * order is required.
 */
using System.Threading.Tasks;
using welbeTra.Core.Common.Abstractions;
using welbeTra.Core.Common.Models;
using welbeTra.Core.Common.Models.DTO;
using welbeTra.Core.Common.Network.Rest.RestApi.Abstractions;
using welbeTra.Core.Units.Reports.API;
using welbeTra.Core.Units.Orders.API;
using welbeTra.Core.Units.Orders.DTO;
using welbeTra.Core.Units.Reports.DTO;

namespace welbeTra.Core.Common.Services
{
	/// <summary>
	/// Holds no caching or retry logic: every call goes straight to the server, so repeated calls
	/// produce repeated posts.
	/// </summary>
	public class FilesFetchService : IFilesFetchService
	{
		/// <summary>
		/// The constructor does not null-check this, so a null service only fails later, with a
		/// NullReferenceException on the first fetch call.
		/// </summary>
		private readonly IPrivateRestApiService _privateRestApiService;

		public FilesFetchService(IPrivateRestApiService privateRestApiService)
		{
			_privateRestApiService = privateRestApiService;
		}

		/// <summary>
		/// Wraps the bare orderId in GetOrderResultData. It is the only method here that passes
		/// "401" as the second argument and that returns FileResponse rather than FileReportResult.
		/// </summary>
		public async Task<TryResult<FileResponse>> AttemptGetOrderResultFromServer(string orderId)
		{
			// The TryApiResult is assigned to a TryResult return type, so it must derive from or
			// convert to TryResult; callers only see the TryResult surface.
			TryApiResult<FileResponse> result = await _privateRestApiService.TryPostAsync<GetOrderResultData, FileResponse>(
				new GetOrderResultData(orderId),
				401.ToString(),
				OrderApiCommand.GetOrderResult.Name);

			return result;
		}
		/// <summary>
		/// Takes the same request type as AttemptGetDoctorReportFromServer; the two differ only in
		/// the command name. The same data object can be sent to either.
		/// </summary>
		public async Task<TryResult<FileReportResult>> AttemptGetSimpleDoctorReportFromServer(GetDoctorReportData simpleDoctorReportData)
		{
			TryApiResult<FileReportResult> result = await _privateRestApiService.TryPostAsync<GetDoctorReportData, FileReportResult>(
				simpleDoctorReportData,
				500.ToString(),
				ReportsApiCommand.GetSimpleDoctorReport.Name);

			return result;
		}
		public async Task<TryResult<FileReportResult>> AttemptGetDoctorReportFromServer(GetDoctorReportData doctorReportData)
		{
			TryApiResult<FileReportResult> result = await _privateRestApiService.TryPostAsync<GetDoctorReportData, FileReportResult>(
				doctorReportData,
				500.ToString(),
				ReportsApiCommand.GetDoctorReport.Name);

			return result;
		}
		/// <summary>
		/// Shares GetOrderReportData with AttemptGetOrderReportFromServer; only the command name
		/// selects the simple variant.
		/// </summary>
		public async Task<TryResult<FileReportResult>> AttemptGetSimpleOrderReportFromServer(GetOrderReportData simpleOrderReportData)
		{
			TryApiResult<FileReportResult> result = await _privateRestApiService.TryPostAsync<GetOrderReportData, FileReportResult>(
				simpleOrderReportData,
				500.ToString(),
				ReportsApiCommand.GetSimpleOrderReport.Name);

			return result;
		}
		public async Task<TryResult<FileReportResult>> AttemptGetOrderReportFromServer(GetOrderReportData orderReportData)
		{
			TryApiResult<FileReportResult> result = await _privateRestApiService.TryPostAsync<GetOrderReportData, FileReportResult>(
				orderReportData,
				500.ToString(),
				ReportsApiCommand.GetOrderReport.Name);

			return result;
		}
		/// <summary>
		/// Shares GetServicesReportData with GetServicesDetailReport below. Changing that type
		/// affects both commands.
		/// </summary>
		public async Task<TryResult<FileReportResult>> GetServicesReport(GetServicesReportData servicesReportData)
		{
			TryApiResult<FileReportResult> result = await _privateRestApiService.TryPostAsync<GetServicesReportData, FileReportResult>(
				servicesReportData,
				500.ToString(),
				ReportsApiCommand.GetServicesReport.Name);

			return result;
		}
		public async Task<TryResult<FileReportResult>> GetServicesDetailReport(GetServicesReportData servicesDetailReportData)
		{
			TryApiResult<FileReportResult> result = await _privateRestApiService.TryPostAsync<GetServicesReportData, FileReportResult>(
				servicesDetailReportData,
				500.ToString(),
				ReportsApiCommand.GetServicesDetailReport.Name);

			return result;
		}

		/// <summary>
		/// Posts GetPatientsReportData under the GetPatientsReport command, with the same "500"
		/// argument as every report method.
		/// </summary>
		public async Task<TryResult<FileReportResult>> GetPatientsReport(GetPatientsReportData patientsReportData)
		{
			TryApiResult<FileReportResult> result = await _privateRestApiService.TryPostAsync<GetPatientsReportData, FileReportResult>(
				patientsReportData,
				500.ToString(),
				ReportsApiCommand.GetPatientsReport.Name);

			return result;
		}

		/// <summary>
		/// The request object is forwarded as given, with no validation; empty or null fields reach
		/// the server unchanged.
		/// </summary>
		public async Task<TryResult<FileReportResult>> GetCashboxesReport(GetCashboxesReportData data)
		{
			TryApiResult<FileReportResult> result = await _privateRestApiService.TryPostAsync<GetCashboxesReportData, FileReportResult>(
				data,
				500.ToString(),
				ReportsApiCommand.GetCashboxesReport.Name);

			return result;
		}

		/// <summary>
		/// The request type here carries the same name as the command it is sent under.
		/// </summary>
		public async Task<TryResult<FileReportResult>> GetMoneyTransfersReportByCompany(GetMoneyTransfersReportByCompany data)
		{
			TryApiResult<FileReportResult> result = await _privateRestApiService.TryPostAsync<GetMoneyTransfersReportByCompany, FileReportResult>(
				data,
				500.ToString(),
				ReportsApiCommand.GetMoneyTransfersReportByCompany.Name);

			return result;
		}
		/// <summary>
		/// Takes the same request type as GetMoneyTransfersReportByDepartments; the simple variant
		/// is picked only by the command name.
		/// </summary>
		public async Task<TryResult<FileReportResult>> GetSimpleMoneyTransfersReportByDepartments(GetMoneyTransfersReportByDepartments data)
		{
			TryApiResult<FileReportResult> result = await _privateRestApiService.TryPostAsync<GetMoneyTransfersReportByDepartments, FileReportResult>(
				data,
				500.ToString(),
				ReportsApiCommand.GetSimpleMoneyTransfersReportByDepartments.Name);

			return result;
		}
		public async Task<TryResult<FileReportResult>> GetMoneyTransfersReportByDepartments(GetMoneyTransfersReportByDepartments data)
		{
			TryApiResult<FileReportResult> result = await _privateRestApiService.TryPostAsync<GetMoneyTransfersReportByDepartments, FileReportResult>(
				data,
				500.ToString(),
				ReportsApiCommand.GetMoneyTransfersReportByDepartments.Name);

			return result;
		}



		/// <summary>
		/// Nurse report and nurse detail report both take GetNurceReportData and differ only in the
		/// command sent.
		/// </summary>
		public async Task<TryResult<FileReportResult>> GetNurceReport(GetNurceReportData data)
		{
			TryApiResult<FileReportResult> result = await _privateRestApiService.TryPostAsync<GetNurceReportData, FileReportResult>(
				data,
				500.ToString(),
				ReportsApiCommand.GetNurceReport.Name);

			return result;
		}
		public async Task<TryResult<FileReportResult>> GetNurceDetailReport(GetNurceReportData data)
		{
			TryApiResult<FileReportResult> result = await _privateRestApiService.TryPostAsync<GetNurceReportData, FileReportResult>(
				data,
				500.ToString(),
				ReportsApiCommand.GetNurceDetailReport.Name);

			return result;
		}

		/// <summary>
		/// Posts GetCreditReportData under the GetCreditReport command and returns the result
		/// unchanged.
		/// </summary>
		public async Task<TryResult<FileReportResult>> GetCreditReport(GetCreditReportData data)
		{
			TryApiResult<FileReportResult> result = await _privateRestApiService.TryPostAsync<GetCreditReportData, FileReportResult>(
				data,
				500.ToString(),
				ReportsApiCommand.GetCreditReport.Name);

			return result;
		}

		/// <summary>
		/// Follows the same pattern as the other report methods: one post, no local handling of
		/// failure.
		/// </summary>
		public async Task<TryResult<FileReportResult>> GetDiscountTypesReport(GetDiscountTypesReportData data)
		{
			TryApiResult<FileReportResult> result = await _privateRestApiService.TryPostAsync<GetDiscountTypesReportData, FileReportResult>(
				data,
				500.ToString(),
				ReportsApiCommand.GetDiscountTypesReport.Name);

			return result;
		}
	}
}
