/*
 * Contract for bulk changes to stored callout entities: delete by a list of callout ids, and two
 * upserts that each take and return a list of entities.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using welbeTra.Core.Units.Callouts.Entities;

namespace welbeTra.Core.Units.Callouts.Services.Abstractions
{
    public interface ICalloutEntitySyncService
    {
        Task Delete(List<string> calloutIds);
        Task<List<CalloutEntity>> InsertOrUpdate(List<CalloutEntity> calloutEntities);
        Task<List<CalloutEntity>> InsertOrUpdateWithoutTime(List<CalloutEntity> calloutEntities);
    }
}
