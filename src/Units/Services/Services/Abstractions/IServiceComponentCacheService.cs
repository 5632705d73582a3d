/*
 * Declares asynchronous component lookups: a single ServiceComponentView for one service id, or a
 * list of views for a batch of service ids.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using welbeTra.Core.Units.Services.DbViews;
using welbeTra.Core.Units.Services.Entities;

namespace welbeTra.Core.Units.Services.Services.Abstractions
{
    public interface IServiceComponentCacheService
    {
        Task<ServiceComponentView> GetServiceComponents(string serviceId);
        Task<List<ServiceComponentView>> GetCompnentsForServices(List<string> serviceIds);
    }
}
