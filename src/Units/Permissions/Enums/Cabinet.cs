/*
 * Workspace kinds with implicit values, running from Default at 0 to Nurse at 4.
 */
namespace welbeTra.Core.Units.Permissions.Enums
{
	public enum Cabinet
	{
		Default,

		Administrator,

		Director,

		CallCenter,

        Nurse
	}
}
