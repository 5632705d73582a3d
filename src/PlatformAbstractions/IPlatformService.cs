/*
 * Platform hooks: close or restart the application, version and unique id strings, and clipboard
 * text wrapped in TryResult.
 */
namespace welbeTra.Core.PlatformAbstractions
{
	using Common.Models;
	public interface IPlatformService
	{
		void CloseApplication();
		void RestartApplication();
        string Version { get; }
        string UniqueId { get; }
		TryResult<string> TryGetTextFromClipboard();
	}
}
