/*
 * Registration point for notification observers, with paired set and remove calls.
 */
namespace welbeTra.Core.Common.Network.WS.Abstractions
{
	public interface INotificationObservableService
	{
		void SetObserver(INotificationObserver observer);
		void RemoveObserver(INotificationObserver observer);
	}
}
