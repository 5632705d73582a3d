/*
 * Sends each department operation as one POST through the injected private REST service and
 * returns that call's TryApiResult task directly, without awaiting or inspecting it. Every method
 * builds or forwards a request body and passes the same string "307" as the second argument and
 * string.Empty as the fourth. The command name from DepartmentsApiCommand selects the operation.
 * Add and edit both send the Department unchanged and share AddEditDepartmentResponse. The two
 * department reads share GetDepartmentsResponse. The class keeps no state besides the injected
 * service, so its methods can be called in any order.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using welbeTra.Core.Common.Models;
using welbeTra.Core.Common.Network.Rest.RestApi.Abstractions;
using welbeTra.Core.Units.Departments.API.Abstractions;
using welbeTra.Core.Units.Departments.DTO;
using welbeTra.Core.Units.Departments.Models;

namespace welbeTra.Core.Units.Departments.API.Services
{
	public class DepartmentsApiService : IDepartmentsApiService
	{
		private readonly IPrivateRestApiService _privateRestApiService;

		public DepartmentsApiService(IPrivateRestApiService privateRestApiService)
		{
			_privateRestApiService = privateRestApiService;
		}

		public Task<TryApiResult<AddEditDepartmentResponse>> AddDepartment(Department departmentData)
		{
			return _privateRestApiService.TryPostAsync<Department, AddEditDepartmentResponse>(departmentData
			, 307.ToString()
			, DepartmentsApiCommand.AddDepartment.Name
			, string.Empty);
		}

		public Task<TryApiResult<AddEditDepartmentResponse>> EditDepartment(Department departmentData)
		{
			return _privateRestApiService.TryPostAsync<Department, AddEditDepartmentResponse>(departmentData
			, 307.ToString()
			, DepartmentsApiCommand.EditDepartment.Name
			, string.Empty);
		}

		public Task<TryApiResult<GetDepartmentsResponse>> GetDepartments(List<string> ids)
		{
			return _privateRestApiService.TryPostAsync<GetDepartmentsData, GetDepartmentsResponse>(
				new GetDepartmentsData(ids)
			, 307.ToString()
			, DepartmentsApiCommand.GetDepartments.Name
			, string.Empty);
		}

		/// <summary>
		/// The reply uses GetDepartmentsResponse, so it is read exactly like the reply to
		/// GetDepartments.
		/// </summary>
		public Task<TryApiResult<GetDepartmentsResponse>> GetUpdatedDepartments(long updatedTimestamp)
		{
			return _privateRestApiService.TryPostAsync<GetUpdatedDepartmentsData, GetDepartmentsResponse>(
				new GetUpdatedDepartmentsData(updatedTimestamp)
			, 307.ToString()
			, DepartmentsApiCommand.GetUpdatedDepartments.Name
			, string.Empty);
		}

		public Task<TryApiResult<GetPrinovexLocationsResponse>> GetPrinovexLocations()
		{
			// This operation takes no input, so a bare new object() is sent as the body.
			return _privateRestApiService.TryPostAsync<object, GetPrinovexLocationsResponse>(
				new object()
			, 307.ToString()
			, DepartmentsApiCommand.GetPrinovexLocations.Name
			, string.Empty);
		}

		public Task<TryApiResult<ChangeIntegrationCredentialsResponse>> ChangeIntegrationCredentials(string departmentId, string login, string password)
		{
			return _privateRestApiService.TryPostAsync<ChangeIntegrationCredentialsData, ChangeIntegrationCredentialsResponse>(
				new ChangeIntegrationCredentialsData(departmentId, login, password)
			, 307.ToString()
			, DepartmentsApiCommand.ChangeIntegrationCredentials.Name
			, string.Empty);
		}
	}
}
