/*
 * Log severities with implicit values 0 to 3, so Info numerically follows Error.
 */
namespace welbeTra.Core.Common.Enums
{
    public enum LogLevel
    {
        Verbose,
        Warning,
        Error,
        Info
    }
}
