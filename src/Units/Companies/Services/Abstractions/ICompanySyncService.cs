/*
 * Single async sync entry point for companies, with a bool outcome.
 */
using System.Threading.Tasks;

namespace welbeTra.Core.Units.Companies.Services.Abstractions
{
    public interface ICompanySyncService
    {
        Task<bool> SyncCompanies();
    }
}
