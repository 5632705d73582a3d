namespace welbeTra.Core.Common.Network.Rest.Abstractions
{
	/// <summary>
	/// The same HTTP calls as IRestClientService, made only while the network is reachable.
	/// </summary>
	internal interface IHttpClientConnectivityService : IRestGetClientService, IRestPostClientService, IPostFileClientService, IRestFetchFileClientService
	{
	}
}
