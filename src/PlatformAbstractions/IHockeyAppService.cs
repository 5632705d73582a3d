/*
 * Reports an exception through LogError; nothing is returned.
 */
using System;

namespace welbeTra.Core.PlatformAbstractions
{
	public interface IHockeyAppService
	{
		void LogError(Exception ex);
	}
}
