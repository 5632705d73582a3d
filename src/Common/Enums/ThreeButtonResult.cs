/*
 * Result of a three-choice dialog, returned by IUserInteractionService.ThreeButtonConfirm.
 */
namespace welbeTra.Core.Common.Enums
{
	public enum ThreeButtonResult
	{
		Yes = 0,
		No = 1,
		Cancel = 2
	}
}
