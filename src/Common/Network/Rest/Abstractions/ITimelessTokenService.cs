/*
 * Holds a token string that any holder of this interface can read and write.
 */
namespace welbeTra.Core.Common.Network.Rest.Abstractions
{
	public interface ITimelessTokenService
	{
		string TimelessToken { get; set; }
	}
}
