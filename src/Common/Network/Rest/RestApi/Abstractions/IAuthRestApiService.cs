namespace welbeTra.Core.Common.Network.Rest.RestApi.Abstractions
{
	/// <summary>
	/// Commands sent with the timeless token of the activated device, before a user logs in.
	/// </summary>
	public interface IAuthRestApiService : IRestApiService
	{
	}
}
