/*
 * Request body for ChangeIntegrationCredentials: the constructor stores the three arguments
 * unchanged, serialized as department_id, login and password.
 */
using Newtonsoft.Json;

namespace welbeTra.Core.Units.Departments.DTO
{
	public class ChangeIntegrationCredentialsData
	{
		public ChangeIntegrationCredentialsData(string departmentId, string login, string password)
		{
			DepartmentId = departmentId;
			Login = login;
			Password = password;
		}

		[JsonProperty("department_id")]
		public string DepartmentId;

		[JsonProperty("login")]
		public string Login;

		[JsonProperty("password")]
		public string Password;
	}
}
