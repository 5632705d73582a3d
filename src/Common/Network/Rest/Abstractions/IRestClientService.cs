namespace welbeTra.Core.Common.Network.Rest.Abstractions
{
	/// <summary>
	/// Plain HTTP calls: GET, POST, file fetch and file upload.
	/// </summary>
	internal interface IRestClientService : IRestGetClientService, IRestPostClientService, IPostFileClientService, IRestFetchFileClientService
	{
	}
}
