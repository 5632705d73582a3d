/*
 * Holds the injected data context for patient-address access but declares no members that use it.
 */
using welbeTra.Core.Common.Database.Abstractions;
using welbeTra.Core.Units.Addresses.Entities;
using welbeTra.Core.Units.Addresses.Services.Abstractions;

namespace welbeTra.Core.Units.Addresses.Services.Implementations
{
    internal class PatientAddressCacheService : IPatientAddressCacheService
    {
        private readonly IDataContextService _dataContext;

        public PatientAddressCacheService(IDataContextService dataContext)
        {
            _dataContext = dataContext;
        }
    }
}
