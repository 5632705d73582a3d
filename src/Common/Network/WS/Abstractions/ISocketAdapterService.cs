/*
 * Socket adapter: open and send report success as a bool, close returns no result, and a version
 * is exposed.
 */
namespace welbeTra.Core.Common.Network.WS.Abstractions
{
	using System.Threading.Tasks;
	using Enums;

	public interface ISocketAdapterService
	{
		Task<bool> SendMessageAsync(string message);
		Task<bool> OpenAsync();
		Task CloseAsync();
		string SocketVersion { get; }
	}
}
