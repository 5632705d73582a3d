/*
 * Activates with a code, returning a TryResult of string.
 */
namespace welbeTra.Core.Units.Activation.Abstractions
{
	using System.Threading.Tasks;
	using Common.Models;

	public interface IActivationService
	{
		Task<TryResult<string>> Activate(string activationCode);
	}
}
