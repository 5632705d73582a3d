/*
 * Generic holder of a settable report state of type T, with a separate SaveState call.
 */
namespace welbeTra.Core.Units.Reports.Services.Abstractions
{
    public interface IReportStateService<T>
    {
        T ReportState { get; set; }

        void SaveState();
    }
}
