/*
 * Exposes the current internet status and raises OnConnectivityChanged carrying the new status.
 */
using System;
using welbeTra.Core.Common.Enums;

namespace welbeTra.Core.PlatformAbstractions
{
	public interface INetworkManagerService
	{
		InternetConnectionStatus InternetConnectionStatus { get; }

		event EventHandler<InternetConnectionStatus> OnConnectivityChanged;
	}
}
