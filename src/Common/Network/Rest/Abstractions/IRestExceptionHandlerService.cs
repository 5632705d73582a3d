/*
 * Maps an HTTP status code to a string for the caller.
 */
using System.Net;

namespace welbeTra.Core.Common.Network.Rest.Abstractions
{
	internal interface IRestExceptionHandlerService
	{
		string Handle(HttpStatusCode status);
	}
}
