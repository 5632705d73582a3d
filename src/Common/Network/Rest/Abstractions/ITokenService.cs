/*
 * Exposes the current JWToken, refreshes it into a TryResult, and offers Clean and
 * ResetSessionToken.
 */
namespace welbeTra.Core.Common.Network.Rest.Abstractions
{
	using System.Threading.Tasks;
	using Common.Models;
	using Models;

	public interface ITokenService
	{
		JWToken JWToken { get; }

		Task<TryResult<JWToken>> RefreshToken();		
		void Clean();
        void ResetSessionToken(); 
	}
}
