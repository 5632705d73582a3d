/*
 * Sends report requests to a private REST API, with one method per report command. Each method
 * returns the TryApiResult from IPrivateRestApiService.TryPostAsync unchanged and does no checks
 * of its own. Every call passes the caller's request object, the string "500" and the Name of a
 * ReportsApiCommand, which selects the server operation. GetDailyEarnings posts an empty object
 * and reads back a typed earnings response. All other methods post their request data and get back
 * only a ResponseStatus. The class keeps no state other than the injected REST service.
 */
using System.Threading.Tasks;
using welbeTra.Core.Common.Models;
using welbeTra.Core.Common.Network.Rest.Enums;
using welbeTra.Core.Common.Network.Rest.RestApi.Abstractions;
using welbeTra.Core.Units.Reports.API.Abstractions;

namespace welbeTra.Core.Units.Reports.API.Services
{
	public class ReportsApiService : IReportsApiService
	{
		private readonly IPrivateRestApiService _privateRestApiService;

		public ReportsApiService(IPrivateRestApiService privateRestApiService)
		{
			this._privateRestApiService = privateRestApiService;
		}

		/// <summary>
		/// A new empty object is sent as the body, so this command carries no request fields, and
		/// the earnings arrive in the typed response.
		/// </summary>
		public Task<TryApiResult<Core.Units.Reports.DTO.GetDailyEarningsResponse>> GetDailyEarnings()
		{
			// The two type arguments are the request and response types. The other calls use the
			// one-argument overload, whose result holds a ResponseStatus.
			return this._privateRestApiService.TryPostAsync<object, Core.Units.Reports.DTO.GetDailyEarningsResponse>(new object(), 500.ToString(), ReportsApiCommand.GetDailyDepartmentEarnings.Name);
		}

		/// <summary>
		/// The simple and full order reports share GetOrderReportToMailData and differ only in the
		/// command name.
		/// </summary>
		public Task<TryApiResult<ResponseStatus>> GetOrderSimpleReportToMail(Core.Units.Reports.DTO.GetOrderReportToMailData data)
		{
			return this._privateRestApiService.TryPostAsync<Core.Units.Reports.DTO.GetOrderReportToMailData>(data, 500.ToString(), ReportsApiCommand.GetSimpleOrderReportToMail.Name);
		}

		public Task<TryApiResult<ResponseStatus>> GetOrderReportToMail(Core.Units.Reports.DTO.GetOrderReportToMailData data)
		{
			return this._privateRestApiService.TryPostAsync<Core.Units.Reports.DTO.GetOrderReportToMailData>(data, 500.ToString(), ReportsApiCommand.GetOrderReportToMail.Name);
		}

		/// <summary>
		/// The simple and full doctor reports share GetDoctorReportToMailData. Only the command
		/// sent differs.
		/// </summary>
		public Task<TryApiResult<ResponseStatus>> GetDoctorSimpleReportToMail(Core.Units.Reports.DTO.GetDoctorReportToMailData data)
		{
			return this._privateRestApiService.TryPostAsync<Core.Units.Reports.DTO.GetDoctorReportToMailData>(data, 500.ToString(), ReportsApiCommand.GetSimpleDoctorReportToMail.Name);
		}

		public Task<TryApiResult<ResponseStatus>> GetDoctorReportToMail(Core.Units.Reports.DTO.GetDoctorReportToMailData data)
		{
			return this._privateRestApiService.TryPostAsync<Core.Units.Reports.DTO.GetDoctorReportToMailData>(data, 500.ToString(), ReportsApiCommand.GetDoctorReportToMail.Name);
		}

		/// <summary>
		/// Forwards the cashbox request unchanged under the cashbox report command.
		/// </summary>
		public Task<TryApiResult<ResponseStatus>> GetCashboxesToEmail(Core.Units.Reports.DTO.GetCashboxesReportToMailData data)
		{
			return this._privateRestApiService.TryPostAsync<Core.Units.Reports.DTO.GetCashboxesReportToMailData>(data, 500.ToString(), ReportsApiCommand.GetCashboxesReportToMail.Name);
		}

		/// <summary>
		/// Sends the company-level money-transfer command with the caller's data as the body.
		/// </summary>
		public Task<TryApiResult<ResponseStatus>> GetMoneyTransfersReportByCompany(Core.Units.Reports.DTO.GetMoneyTransfersReportByCompany data)
		{
			return this._privateRestApiService.TryPostAsync<Core.Units.Reports.DTO.GetMoneyTransfersReportByCompany>(data, 500.ToString(), ReportsApiCommand.GetMoneyTransfersReportByCompanyToMail.Name);
		}

		/// <summary>
		/// The simple and full department money-transfer reports share one request type and differ
		/// only in the command name.
		/// </summary>
		public Task<TryApiResult<ResponseStatus>> GetSimpleMoneyTransfersReportByDepartments(Core.Units.Reports.DTO.GetMoneyTransfersReportByDepartments data)
		{
			return this._privateRestApiService.TryPostAsync<Core.Units.Reports.DTO.GetMoneyTransfersReportByDepartments>(data, 500.ToString(), ReportsApiCommand.GetSimpleMoneyTransfersReportByDepartmentsToMail.Name);
		}

		public Task<TryApiResult<ResponseStatus>> GetMoneyTransfersReportByDepartments(Core.Units.Reports.DTO.GetMoneyTransfersReportByDepartments data)
		{
			return this._privateRestApiService.TryPostAsync<Core.Units.Reports.DTO.GetMoneyTransfersReportByDepartments>(data, 500.ToString(), ReportsApiCommand.GetMoneyTransfersReportByDepartmentsToMail.Name);
		}

		/// <summary>
		/// The two Nurce reports both take GetNurceReportData, and only the command differs between
		/// them.
		/// </summary>
		public Task<TryApiResult<ResponseStatus>> GetNurceReportToMail(Core.Units.Reports.DTO.GetNurceReportData data)
		{
			return this._privateRestApiService.TryPostAsync<Core.Units.Reports.DTO.GetNurceReportData>(data, 500.ToString(), ReportsApiCommand.GetNurceReportToMail.Name);
		}

		public Task<TryApiResult<ResponseStatus>> GetNurceDetailReportToMail(Core.Units.Reports.DTO.GetNurceReportData data)
		{
			return this._privateRestApiService.TryPostAsync<Core.Units.Reports.DTO.GetNurceReportData>(data, 500.ToString(), ReportsApiCommand.GetNurceDetailReportToMail.Name);
		}

		/// <summary>
		/// Forwards the discount-types request unchanged.
		/// </summary>
		public Task<TryApiResult<ResponseStatus>> GetDiscountTypesReportToMail(Core.Units.Reports.DTO.GetDiscountTypesReportToMailData data)
		{
			return this._privateRestApiService.TryPostAsync<Core.Units.Reports.DTO.GetDiscountTypesReportToMailData>(data, 500.ToString(), ReportsApiCommand.GetDiscountTypesReportToMail.Name);

		}

		/// <summary>
		/// The simple and by-creator services reports share one request type and differ only in the
		/// command name.
		/// </summary>
		public Task<TryApiResult<ResponseStatus>> GetServicesReportToMail(Core.Units.Reports.DTO.GetServicesReportToMailData data)
		{
			return this._privateRestApiService.TryPostAsync<Core.Units.Reports.DTO.GetServicesReportToMailData>(data, 500.ToString(), ReportsApiCommand.GetServicesReportToMail.Name);
		}

		/// <summary>
		/// Takes the same request type as GetServicesReportToMail but sends the detail command
		/// instead.
		/// </summary>
		public Task<TryApiResult<ResponseStatus>> GetServicesDetailReportToMail(Core.Units.Reports.DTO.GetServicesReportToMailData data)
		{
			return this._privateRestApiService.TryPostAsync<Core.Units.Reports.DTO.GetServicesReportToMailData>(data, 500.ToString(), ReportsApiCommand.GetServicesDetailReportToMail.Name);
		}

		/// <summary>
		/// The result is returned as is, so callers must check the TryApiResult themselves.
		/// </summary>
		public Task<TryApiResult<ResponseStatus>> GetPatientsReportToMail(Core.Units.Reports.DTO.GetPatientsReportToMailData data)
		{
			return this._privateRestApiService.TryPostAsync<Core.Units.Reports.DTO.GetPatientsReportToMailData>(data, 500.ToString(), ReportsApiCommand.GetPatientsReportToMail.Name);
		}
	}
}
