/*
 * Report span choices with implicit values: Period is 0 and Month is 1.
 */
namespace welbeTra.Core.Units.Reports.Enums
{
    public enum ReportPeriodEnum
    {
        Period,

        Month
    }
}
