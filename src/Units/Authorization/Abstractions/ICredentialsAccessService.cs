/*
 * Read-only access to the current Credentials object.
 */
using welbeTra.Core.Units.Authorization.Models;

namespace welbeTra.Core.Units.Authorization.Abstractions
{
	public interface ICredentialsAccessService
	{
		Credentials Credentials { get; }
	}
}
