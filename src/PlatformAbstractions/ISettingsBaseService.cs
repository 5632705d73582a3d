/*
 * Key-value settings whose key defaults, via CallerMemberName, to the calling member's name.
 */
using System.Runtime.CompilerServices;

namespace welbeTra.Core.PlatformAbstractions
{
	public interface ISettingsBaseService
	{
		void Set<T>(T value, [CallerMemberName] string key = "");
		T Get<T>(T defaultValue = default(T), [CallerMemberName] string key = "");
	}
}
