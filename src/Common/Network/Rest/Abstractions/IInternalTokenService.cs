/*
 * Write-only hook for setting a token string; no getter is declared.
 */
namespace welbeTra.Core.Common.Network.Rest.Abstractions
{
	public interface IInternalTokenService
	{
		void SetToken(string token);
	}
}
