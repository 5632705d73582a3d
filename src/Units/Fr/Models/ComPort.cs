/*
 * Holds a COM port's Id and Name as plain settable strings.
 */
namespace welbeTra.Core.Units.Fr.Models
{
	public class ComPort
	{
		public string Id { get; set; }

		public string Name { get; set; }
	}
}
