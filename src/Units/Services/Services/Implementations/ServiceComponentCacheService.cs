/*
 * Builds views that link services to the ids of their components, read from the local
 * ServiceComponent repository, for one service or for several. Both methods project the component
 * rows to ComponentIds. They substitute an empty list when the repository returns null, so each
 * returned view carries a non-null list.
 */
using welbeTra.Core.Common.Database.Abstractions;
using welbeTra.Core.Units.Services.DbViews;
using welbeTra.Core.Units.Services.Services.Abstractions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace welbeTra.Core.Units.Services.Services.Implementations
{
    internal class ServiceComponentCacheService : IServiceComponentCacheService
    {
        private readonly IDataContextService _dataContext;
        public ServiceComponentCacheService(IDataContextService dataContext)
        {
            _dataContext = dataContext;
        }
        public async Task<ServiceComponentView> GetServiceComponents(string serviceId)
        {
            var componentEntities = await _dataContext.ServiceComponentRepository.GetAll(x => x.ServiceId == serviceId);

            var componentView = new ServiceComponentView
            {
                ServiceId = serviceId,
                ComponentIds = componentEntities == null ? new List<string>() : componentEntities.Select(x => x.ComponentId).ToList()
            };

            return componentView;
        }

        public async Task<List<ServiceComponentView>> GetCompnentsForServices(List<string> serviceIds)
        {
            var servicesToReturn = new List<ServiceComponentView>();
            // One query fetches the rows for all requested services, and the loop below splits
            // them per service in memory.
            var componentEntities = await _dataContext.ServiceComponentRepository.GetAll(x => serviceIds.Contains(x.ServiceId));

            // Output keeps the input order, with one view per id, including repeated ids. For
            // example, ids [A, B] with rows (A,c1) and (A,c2) give A:[c1, c2] and B:[].
            foreach (var serviceId in serviceIds)
            {
                servicesToReturn.Add(new ServiceComponentView { ServiceId = serviceId, ComponentIds = componentEntities?.Where(x => x.ServiceId == serviceId).Select(x => x.ComponentId).ToList() ?? new List<string>() });
            }

            return servicesToReturn;
        }
    }
}
