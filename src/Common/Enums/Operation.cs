/*
 * Distinguishes creating a record from updating an existing one, with explicit values.
 */
namespace welbeTra.Core.Common.Enums
{
	public enum Operation
	{
		Create = 0,
		Update = 1
	}
}
