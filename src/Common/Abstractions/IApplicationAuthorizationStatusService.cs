/*
 * Read-only AuthStatus; with no access modifier, this interface is internal to its assembly.
 */
using welbeTra.Core.Common.Enums;

namespace welbeTra.Core.Common.Abstractions
{
    interface IApplicationAuthorizationStatusService
    {
        AuthStatus Status { get; }
    }
}
