/*
 * Bulk write contract for callout order entities: delete by a list of callout ids, or upsert a
 * list and get a list back.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using welbeTra.Core.Units.Callouts.Entities;

namespace welbeTra.Core.Units.Callouts.Services.Abstractions
{
    public interface ICalloutOrderEntitySyncService
    {
        Task Delete(List<string> calloutIds);
        Task<List<CalloutOrderEntity>> InsertOrUpdate(List<CalloutOrderEntity> calloutEntities);
    }
}
