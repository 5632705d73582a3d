/*
 * Login API call yielding AuthorizationResponse in a TryApiResult.
 */
namespace welbeTra.Core.Units.Authorization.Api.Abstractions
{
	using System.Threading.Tasks;
	using Common.Models;
	using DTO;

	public interface IAuthorizationApiService
	{
		Task<TryApiResult<AuthorizationResponse>> Login(string login, string password);
	}
}
