/*
 * Callout states from New through Scheduled and PartialyFinished to Finished, valued 0 to 3.
 */
namespace welbeTra.Core.Units.Callouts.Enums
{
	public enum CalloutStatusEnum
	{
		New = 0,
		Scheduled = 1,
		PartialyFinished = 2,
		Finished = 3
	}
}
