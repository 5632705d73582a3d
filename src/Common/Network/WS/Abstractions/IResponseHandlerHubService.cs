namespace welbeTra.Core.Common.Network.WS.Abstractions
{
	using System.Threading.Tasks;

	/// <summary>
	/// Queues the server's pushed commands and hands each to its handler.
	/// </summary>
	public interface IResponseHandlerHubService
	{
		bool IsProccessing { get; }

		void Start();

		void Stop();

		Task Run();
	}
}
