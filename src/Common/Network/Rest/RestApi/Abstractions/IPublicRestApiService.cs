namespace welbeTra.Core.Common.Network.Rest.RestApi.Abstractions
{
	/// <summary>
	/// Commands sent before the device is activated, with no token.
	/// </summary>
	public interface IPublicRestApiService : IRestApiService
	{
	}
}
