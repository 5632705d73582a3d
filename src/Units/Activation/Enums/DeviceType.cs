/*
 * Device kinds, with Desktop as zero and Mobile as one.
 */
namespace welbeTra.Core.Units.Activation.Enums
{
	public enum DeviceType
	{
		Desktop = 0,
		Mobile = 1
	}
}
