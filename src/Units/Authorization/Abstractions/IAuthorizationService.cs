/*
 * Logs in with login and password, returning a TryResult of string.
 */
namespace welbeTra.Core.Units.Authorization.Abstractions
{
	using System.Threading.Tasks;
	using Common.Models;

	public interface IAuthorizationService
	{
		Task<TryResult<string>> Login(string login, string password);
	}
}
