/*
 * Report detail levels with implicit values: Simple is 0 and Full is 1.
 */
namespace welbeTra.Core.Units.Reports.Enums
{
    public enum ReportTypeEnum
    {
        Simple,

        Full
    }
}
