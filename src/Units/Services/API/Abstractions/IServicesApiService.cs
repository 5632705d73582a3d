/*
 * Declares async service API calls: services changed since a timestamp or by id list, and add and
 * edit of a Service model, which share AddEditServiceResponse. It also fetches department service
 * info changed since a timestamp. Both update calls take the timestamp as a long.
 */
using welbeTra.Core.Common.Models;
using welbeTra.Core.Units.Services.DTO;
using welbeTra.Core.Units.Services.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace welbeTra.Core.Units.Services.API.Abstractions
{
    public interface IServicesApiService
    {
        Task<TryApiResult<GetServicesResponse>> GetUpdatedServices(long timestamp);

        Task<TryApiResult<GetServicesResponse>> GetServices(List<string> serviceIds);

        Task<TryApiResult<AddEditServiceResponse>> AddService(Service addEditServiceData);

        Task<TryApiResult<AddEditServiceResponse>> EditService(Service serviceData);

        Task<TryApiResult<GetUpdatedDepartmentServiceInfoResponse>> GetUpdatedDepartmentServiceInfo(long timestamp);
    }
}
