/*
 * Write side for credentials: set from login and password, or reset.
 */
namespace welbeTra.Core.Units.Authorization.Abstractions
{
	public interface ICredentialsStorageService
	{
		void SetCredentials(string login, string password);
		void ResetCredentials();
	}
}
