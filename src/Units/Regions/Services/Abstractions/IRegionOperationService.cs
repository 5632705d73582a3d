/*
 * Declares async create and update of a region model, each returning a TryResult of string.
 */
using welbeTra.Core.Common.Models;
using System.Threading.Tasks;

namespace welbeTra.Core.Units.Regions.Services.Abstractions
{
    public interface IRegionOperationService
    {
        Task<TryResult<string>> CreateRegion(Models.Region region);

        Task<TryResult<string>> UpdateRegion(Models.Region region);
    }
}
