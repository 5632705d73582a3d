/*
 * Address queries that return entities or views for one patient, views for several patients at
 * once, or a single view for a callout looked up by address id.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using welbeTra.Core.Units.Addresses.DbViews;
using welbeTra.Core.Units.Addresses.Entities;

namespace welbeTra.Core.Units.Addresses.Services.Abstractions
{
    public interface IAddressCacheService
    {
        Task<List<AddressEntity>> GetPatientAddresses(string patientId);
        Task<List<AddressView>> GetPatientAddressViews(string patientId);
        Task<List<AddressView>> GetPatientsAddressViews(IEnumerable<string> patientIds);
        Task<AddressView> GetAddressForCallout(string addressId);
    }
}
