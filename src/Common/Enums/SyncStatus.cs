/*
 * Synchronization progress states; Unknown is zero and therefore the default value.
 */
namespace welbeTra.Core.Common.Enums
{
	public enum SyncStatus
	{
		Unknown = 0,
		Syncing = 1,
		Synced = 2,
		Error = 3
    }
}
