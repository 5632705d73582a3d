/*
 * Declares a synchronous mapping from a numeric barcode to a string code.
 */
namespace welbeTra.Core.Units.Orders.Services.Abstractions
{
	public interface IWebAccessCodeService
	{
        string GetWebAccessCode(long barcode);
    }
}
