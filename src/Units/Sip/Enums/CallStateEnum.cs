/*
 * Defines call states with explicit values in steps of ten, from 0 to 170.
 */
namespace welbeTra.Core.Units.Sip.Enums
{
    /// <summary>
    /// Explicit values keep each number fixed if members are reordered.
    /// </summary>
    public enum CallStateEnum
    {
        Created = 0,
        Setup = 10,
        Error = 20,
        Ringing = 30,
        Queued = 40,
        RingingWithEarlyMedia = 50,
        Forwarding = 60,
        Answered = 70,
        LocalHeld = 80,
        RemoteHeld = 90,
        InactiveHeld = 100,
        Transferring = 110,
        InCall = 120,
        Completed = 130,
        Rejected = 140,
        Cancelled = 150,
        Busy = 160,
        Forwarded = 170
    }
}
