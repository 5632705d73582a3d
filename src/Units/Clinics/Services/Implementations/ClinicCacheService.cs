/*
 * Reads clinic data from the database for lists, detail screens, search and autocomplete, using
 * the data context's query wrapper or its clinics repository. Each query joins a clinic to its
 * city and region. The list and search queries sort by name with the UTF8CI collation before
 * paging with LIMIT and OFFSET. Search builds a WHERE fragment from the words and optional filters
 * and puts it into a template's {0} slot. Every value goes in as a positional argument, and the
 * order of those arguments must match the order of the ? placeholders.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using welbeTra.Core.Common.Database.Abstractions;
using welbeTra.Core.Units.Clinics.DbView;
using welbeTra.Core.Units.Clinics.Entities;
using welbeTra.Core.Common.Extensions;

namespace welbeTra.Core.Units.Clinics.Services.Implementations
{
    class ClinicCacheService : Abstractions.IClinicCacheService
    {
        private readonly IDataContextService _dataContextService;

        /// <summary>
        /// Autocomplete template: {0} takes a WHERE fragment on Clinics, and the outer filter keeps
        /// only active clinics, ordered by name, with their city and region names.
        /// </summary>
        private readonly string searchClinicsForComboBoxQuery =
            @"SELECT 
                clinic.Id as Id, 
                clinic.Name as Name,
                city.NameUa as CityName,
                region.NameUa as RegionName
            FROM (SELECT * FROM (SELECT * FROM Clinics where {0}) ORDER BY Name collate UTF8CI) clinic
            Left join Cities city on (city.Id = clinic.CityId)
            Left join Regions region on (region.Id = city.RegionId)
            Where clinic.IsActive = 1";

        /// <summary>
        /// The WHERE on doctorClinic.DoctorId drops clinics with no link to the doctor, so a clinic
        /// appears once for each matching DoctorClinics row.
        /// </summary>
        private readonly string getClinicsForDoctor =
            @"SELECT 
                clinic.Id as Id, 
                clinic.Name as Name,
                city.NameUa as CityName,
                region.NameUa as RegionName
            FROM Clinics clinic
            LEFT JOIN DoctorClinics doctorClinic ON (doctorClinic.ClinicId  = clinic.Id)
            Left join Cities city on (city.Id = clinic.CityId)
            Left join Regions region on (region.Id = city.RegionId)
            WHERE doctorClinic.DoctorId = ?";

        /// <summary>
        /// One page of active clinics: the first ? takes count and the second takes offset.
        /// </summary>
        private readonly string clinicsQuery =
            @"SELECT 
                clinic.Id as Id, 
                clinic.Name as Name,
                clinic.Phone as Phone,
                city.NameUa as City,
                region.NameUa as Region,
                region.Id as RegionId,
                city.Id as CityId,
                clinic.IsActive as IsActive
            FROM (SELECT * FROM Clinics ORDER BY Name collate UTF8CI) clinic
            LEFT JOIN Cities city ON (city.Id = clinic.CityId) 
            LEFT JOIN Regions region ON (region.Id = city.RegionId)
			WHERE clinic.IsActive = 1
			LIMIT ? OFFSET ?";

        /// <summary>
        /// One clinic by Id, returned whether it is active or not.
        /// </summary>
        private readonly string clinicViewQuery =
            @"SELECT 
                clinic.Id as Id, 
                clinic.Name as Name,
                clinic.Phone as Phone,
                city.NameUa as City,
                region.NameUa as Region,
                region.Id as RegionId,
                city.Id as CityId,
                clinic.IsActive as IsActive
            FROM Clinics clinic
            LEFT JOIN Cities city ON (city.Id = clinic.CityId) 
            LEFT JOIN Regions region ON (region.Id = city.RegionId) 
            WHERE clinic.Id = ?";

        /// <summary>
        /// Search template with no built-in IsActive filter, so only the fragment can filter on
        /// activity. Placeholders inside {0} come first, then LIMIT and OFFSET.
        /// </summary>
        private readonly string searchClicicsQuery = @"SELECT 
                clinic.Id as Id, 
                clinic.Name as Name,
                clinic.Phone as Phone,
                city.NameUa as City,
                region.NameUa as Region,
                region.Id as RegionId,
                city.Id as CityId,
                clinic.IsActive as IsActive
            FROM (SELECT * FROM (SELECT * FROM Clinics where {0}) ORDER BY Name collate UTF8CI) clinic
            LEFT JOIN Cities city ON (city.Id = clinic.CityId) 
            LEFT JOIN Regions region ON (region.Id = city.RegionId) LIMIT ? OFFSET ?";

        /// <summary>
        /// Same as searchClicicsQuery plus region.Id = ? after the joins, so the region argument
        /// must come after all fragment arguments and before count and offset.
        /// </summary>
        private readonly string searchClicicsQueryWithRegionQuery = @"SELECT 
                clinic.Id as Id, 
                clinic.Name as Name,
                clinic.Phone as Phone,
                city.NameUa as City,
                region.NameUa as Region,
                region.Id as RegionId,
                city.Id as CityId,
                clinic.IsActive as IsActive
            FROM (SELECT * FROM (SELECT * FROM Clinics where {0}) ORDER BY Name collate UTF8CI) clinic
            LEFT JOIN Cities city ON (city.Id = clinic.CityId) 
            LEFT JOIN Regions region ON (region.Id = city.RegionId)
            WHERE region.Id = ? LIMIT ? OFFSET ?";

        public ClinicCacheService(IDataContextService dataContextService)
        {
            _dataContextService = dataContextService;
        }

        public Task<List<ClinicView>> GetClinics(int count, int offset)
        {
            return _dataContextService.QueryWrapper.QueryAsync<ClinicView>(clinicsQuery, count, offset);
        }

        public Task<ClinicEntity> GetClinic(string clinicId)
        {
            return _dataContextService.ClinicsRepository.Get(x => x.Id == clinicId);
        }

        public async Task<ClinicView> GetClinicView(string clinicId)
        {
            var result = await _dataContextService.QueryWrapper.QueryAsync<ClinicView>(clinicViewQuery, clinicId);
            // Null when no clinic has this Id.
            return result.FirstOrDefault();
        }

        public Task<List<ClinicView>> SearchClinics(string query, int count, int offset, string regionId = null,
            string cityId = null,
            bool? isActive = null)
        {
            query = query ?? string.Empty;
            // Repeated spaces give no empty words.
            var queryParts = query.SearchWords();
            // Arguments in placeholder order: two for each word, then the city, then the region,
            // then count and offset.
            var args = new List<object>();
            foreach (var queryPart in queryParts)
            {
                // The upper-cased pattern goes to UPPER(Name), so name matching ignores case, and
                // the raw word goes to the Phone LIKE. For the words "med" and "12" the arguments
                // are %MED%, %med%, %12% and %12%.
                args.Add($"%{queryPart.ToUpper()}%");
                args.Add($"%{queryPart}%");
            }
            // The word matches are joined with OR and wrapped in parentheses, so the filters added
            // below with AND apply to every word match.
            var where = string.Join(" OR ",
                queryParts.Select(queryPart =>
                    "UPPER(Name) LIKE ? OR Phone LIKE ?"));
            where = $"({where})";

            if (!string.IsNullOrEmpty(cityId))
            {
                where += " AND CityId = ?";
                args.Add(cityId);
            }

            // The flag is written into the SQL as a literal 1 or 0, so it adds no argument and the
            // argument order stays the same.
            if (isActive.HasValue)
            {
                where += $" AND IsActive = {(isActive.Value ? 1 : 0)}";
            }

            // The region filter needs the template with the outer region.Id = ?. Its argument
            // comes after any city argument because that placeholder sits after the fragment.
            if (!string.IsNullOrEmpty(regionId))
            {
                args.Add(regionId);
                args.Add(count);
                args.Add(offset);
                return _dataContextService.QueryWrapper.QueryAsync<ClinicView>(
                    String.Format(searchClicicsQueryWithRegionQuery, where), args.ToArray());
            }

            // Without a region, count and offset follow the fragment arguments directly.
            args.Add(count);
            args.Add(offset);
            return _dataContextService.QueryWrapper.QueryAsync<ClinicView>(string.Format(searchClicicsQuery, where),
                args.ToArray());
        }

        public Task<List<ClinicNameView>> SearchClinicsForAutocomplete(string query)
        {
            // query must not be null, since ToUpper is called on it. Matching is on the name only,
            // ignores case and has no paging.
            var pattern = $"%{query.ToUpper()}%";
            var where = "UPPER(Name) LIKE ?";
            return _dataContextService.QueryWrapper.QueryAsync<ClinicNameView>(
                string.Format(searchClinicsForComboBoxQuery, where), pattern);
        }

        public Task<List<ClinicNameView>> GetClinicsForDoctor(string doctorId)
        {
            return _dataContextService.QueryWrapper.QueryAsync<ClinicNameView>(getClinicsForDoctor, doctorId);
        }
    }
}
