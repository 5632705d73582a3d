/*
 * Empty is the zero default; Start, Middle, End and Full each have an Error counterpart.
 */
namespace welbeTra.Core.Units.WorkSchedules.Enums
{
    public enum WorkSceduleCellState
    {
        Empty,
        Busy,
        Start,
        Middle,
        End,
        Full,
        StartError,
        MiddleError,
        EndError,
        FullError
    }
}
