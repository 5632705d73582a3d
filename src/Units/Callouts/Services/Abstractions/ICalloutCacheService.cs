/*
 * Callout reads: views filtered by date and department, one view by id, or the entity by id.
 * cityId defaults to null, so callers may omit the city.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using welbeTra.Core.Units.Callouts.DbViews;
using welbeTra.Core.Units.Callouts.Entities;

namespace welbeTra.Core.Units.Callouts.Services.Abstractions
{
    public interface ICalloutCacheService
    {
        Task<List<CalloutView>> GetCallouts(DateTime selectedDate, string departmentId, string cityId = null);
        Task<CalloutView> GetCallout(string calloutId);
        Task<CalloutEntity> GetCalloutEntity(string id);
    }
}
