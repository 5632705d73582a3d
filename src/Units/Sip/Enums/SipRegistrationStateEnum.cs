/*
 * Defines registration states with implicit values counting up from zero.
 */
namespace welbeTra.Core.Units.Sip.Enums
{
    public enum SipRegistrationStateEnum
    {
        NotRegistered,
        RegistrationRequested,
        RegistrationSucceeded,
        UnregRequested,
        Error
    }
}
