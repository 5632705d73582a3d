/*
 * Reads addresses linked to patients from the local database through the data context's query
 * wrapper and maps the rows to address entities or flat address views. Three methods pass their
 * SQL string from a field with a positional ? parameter. The multi-patient lookup instead writes
 * its list of ids into the SQL text itself. No state is kept apart from the injected data context.
 */
using welbeTra.Core.Common.Database.Abstractions;
using welbeTra.Core.Units.Addresses.DbViews;
using welbeTra.Core.Units.Addresses.Entities;
using welbeTra.Core.Units.Addresses.Services.Abstractions;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace welbeTra.Core.Units.Addresses.Services.Implementations
{
    internal class AddressCacheService : IAddressCacheService
    {
        private readonly IDataContextService _dataContext;

        /// <summary>
        /// SELECT * brings back columns from both joined tables. The wrapper maps the result onto
        /// AddressEntity.
        /// </summary>
        private readonly string GetPatientAddressesQuery =
                @"SELECT * FROM Addresses address
                LEFT JOIN PatientAddresses patientaddress ON (patientaddress.AddressId = address.Id)
                WHERE patientaddress.PatientId = ?
                ";

        private readonly string GetAddressForCalloutQuery =
                    @"SELECT * FROM Addresses address
                WHERE address.Id = ?
                ";

        /// <summary>
        /// Starts from the link table and aliases each column to an AddressView property name.
        /// PatientId comes from the link row.
        /// </summary>
        private readonly string GetPatientAddressViewsQuery =
                        @"SELECT
                address.Id as Id,
                address.Latitude as Latitude,
                address.Longitude as Longitude,
                address.Description as Description,
                address.BuildingName as BuildingName,
                address.BuildingNumber as BuildingNumber,
                address.Comment as Comment,
                patientaddress.PatientId as PatientId
                FROM PatientAddresses patientaddress 
                LEFT JOIN Addresses address ON (patientaddress.AddressId = address.Id)
                WHERE patientaddress.PatientId = ?
                ";

        /// <summary>
        /// {0} is a string.Format placeholder. GetPatientsAddressViews fills it with a
        /// comma-separated list of quoted patient ids.
        /// </summary>
        private readonly string GetPatientsAddressViewsQuery =
                        @"SELECT
                address.Id as Id,
                address.Latitude as Latitude,
                address.Longitude as Longitude,
                address.Description as Description,
                address.BuildingName as BuildingName,
                address.BuildingNumber as BuildingNumber,
                address.Comment as Comment,
                patientaddress.PatientId as PatientId
                FROM Addresses address
                LEFT JOIN PatientAddresses patientaddress ON (patientaddress.AddressId = address.Id)
                WHERE patientaddress.PatientId IN ({0})
                ";

        public AddressCacheService(IDataContextService dataContext)
        {
            _dataContext = dataContext;
        }

        public Task<List<AddressEntity>> GetPatientAddresses(string patientId)
        {
            return _dataContext.QueryWrapper.QueryAsync<AddressEntity>(GetPatientAddressesQuery, patientId);
        }

        public Task<List<AddressView>> GetPatientAddressViews(string patientId)
        {
            return _dataContext.QueryWrapper.QueryAsync<AddressView>(GetPatientAddressViewsQuery, patientId);
        }

        public Task<List<AddressView>> GetPatientsAddressViews(IEnumerable<string> patientIds)
        {
            // Each id is wrapped in single quotes, and any quote inside it is doubled. For
            // example, ["a", "o'b"] becomes 'a','o''b'. A null id becomes '' because interpolation
            // renders null as empty text.
            var idsString = string.Join(",", patientIds.Select(x => $"'{x?.Replace("'", "''")}'"));
            var query = string.Format(GetPatientsAddressViewsQuery, idsString);
            return _dataContext.QueryWrapper.QueryAsync<AddressView>(query);
        }

        public async Task<AddressView> GetAddressForCallout(string addressId)
        {
            // Looks up the address by id alone, with no patient join. FirstOrDefault returns null
            // when no row matches.
            var result = await _dataContext.QueryWrapper.QueryAsync<AddressView>(GetAddressForCalloutQuery, addressId);
            return result.FirstOrDefault();
        }

    }
}
