/*
 * Reads doctors from the local database, either as whole entities through the repository or
 * through raw SQL templates mapped to view types. The list and search queries left-join each
 * doctor to its city and that city's region, so a doctor with no city still appears, with empty
 * location fields. The search methods build a WHERE fragment and a positional parameter list side
 * by side. They splice the fragment into a template's {0} slot with string.Format, then append
 * region, count and offset so that each trailing ? gets its value in order.
 */
namespace welbeTra.Core.Units.Doctors.Services.Implementation
{
	using welbeTra.Core.Units.Doctors.Entities;
	using welbeTra.Core.Units.Doctors.Services.Abstractions;
	using welbeTra.Core.Common.Database.Abstractions;
	using System.Threading.Tasks;
	using welbeTra.Core.Units.Doctors.DbViews;
	using System.Collections.Generic;
	using System.Linq;
	using welbeTra.Core.Common.Database.DbView;
	using welbeTra.Core.Common.Extensions;

	internal class DoctorCacheService : IDoctorCacheService
	{
		private readonly IDataContextService _dataContextService;
		/// <summary>
		/// Sorts all doctors by Name with the UTF8CI collation in a subquery, then joins and keeps
		/// only active rows; the two paging values bind to LIMIT and then OFFSET.
		/// </summary>
		private readonly string DoctorsQuery = @"SELECT 
                doctor.Id as Id, 
                doctor.Name as Name,
                doctor.LastName as LastName,
                doctor.PaternalName as PaternalName,
                doctor.Phone as Phone,
                city.NameUa as City,
                region.NameUa as Region,
                region.Id as RegionId,
                city.Id as CityId,
                doctor.IsActive as IsActive
            FROM (SELECT * FROM Doctors ORDER BY Name collate UTF8CI) doctor
            LEFT JOIN Cities city ON (city.Id = doctor.CityId) 
            LEFT JOIN Regions region ON (region.Id = city.RegionId)
			WHERE doctor.IsActive = 1
			LIMIT ? OFFSET ?";

		/// <summary>
		/// Filters by Id alone with no IsActive check, so an inactive doctor is still returned.
		/// </summary>
		private readonly string DoctorViewQuery = @"SELECT 
                doctor.Id as Id, 
                doctor.Name as Name,
                doctor.LastName as LastName,
                doctor.PaternalName as PaternalName,
                doctor.Phone as Phone,
                city.NameUa as City,
                region.NameUa as Region,
                region.Id as RegionId,
                city.Id as CityId,
                doctor.IsActive as IsActive
            FROM Doctors doctor
            LEFT JOIN Cities city ON (city.Id = doctor.CityId) 
            LEFT JOIN Regions region ON (region.Id = city.RegionId) 
            WHERE doctor.Id = ?";

		/// <summary>
		/// {0} receives the search fragment, which filters the innermost select; the middle select
		/// orders by Name, and paging applies after the joins. Only the fragment itself can limit
		/// IsActive here.
		/// </summary>
		private readonly string SearchDoctorsQuery = @"SELECT 
                doctor.Id as Id, 
                doctor.Name as Name,
                doctor.LastName as LastName,
                doctor.PaternalName as PaternalName,
                doctor.Phone as Phone,
                city.NameUa as City,
                region.NameUa as Region,
                region.Id as RegionId,
                city.Id as CityId,
                doctor.IsActive as IsActive
            FROM (SELECT * FROM (SELECT * FROM Doctors where {0}) ORDER BY Name collate UTF8CI) doctor
            LEFT JOIN Cities city ON (city.Id = doctor.CityId) 
            LEFT JOIN Regions region ON (region.Id = city.RegionId) LIMIT ? OFFSET ?";

		/// <summary>
		/// The region test runs after the joins on the joined region, so doctors without a city or
		/// region are excluded. Its ? comes after all fragment parameters and before LIMIT and
		/// OFFSET.
		/// </summary>
		private readonly string SearchDoctorsWithRegionQuery = @"SELECT 
                doctor.Id as Id, 
                doctor.Name as Name,
                doctor.LastName as LastName,
                doctor.PaternalName as PaternalName,
                doctor.Phone as Phone,
                city.NameUa as City,
                region.NameUa as Region,
                region.Id as RegionId,
                city.Id as CityId,
                doctor.IsActive as IsActive
            FROM (SELECT * FROM (SELECT * FROM Doctors where {0}) ORDER BY Name collate UTF8CI) doctor
            LEFT JOIN Cities city ON (city.Id = doctor.CityId) 
            LEFT JOIN Regions region ON (region.Id = city.RegionId)
            WHERE region.Id = ? LIMIT ? OFFSET ?";

		/// <summary>
		/// Orders by LastName and keeps active doctors only; there is no paging, so every match is
		/// returned.
		/// </summary>
		private readonly string SearchDoctorsForAutoCompleteQuery = @"SELECT 
                doctor.Id as Id,
                doctor.LastName as LastName,
                doctor.Name as Name,
                doctor.PaternalName as PaternalName,
                city.NameUa as CityName
              FROM (SELECT * FROM (SELECT * FROM Doctors WHERE {0}) ORDER BY LastName collate UTF8CI) doctor
              LEFT JOIN Cities city ON (doctor.CityId = city.Id)
              Where doctor.IsActive = 1";

		private readonly string GetOrderSelectedDoctor = @"SELECT
                doctor.Id as Id,
                doctor.LastName as LastName,
                doctor.Name as Name,
                doctor.PaternalName as PaternalName,
                city.NameUa as CityName
            FROM Doctors doctor 
            LEFT JOIN Cities city ON (doctor.CityId = city.Id)
            WHERE doctor.Id = ?";

		public DoctorCacheService(IDataContextService dataContextService)
		{
			_dataContextService = dataContextService;
		}

		public Task<DoctorEntity> GetDoctor(string doctorId)
		{
			return _dataContextService.DoctorsRepository.Get(x => x.Id == doctorId);
		}

		public Task<List<DoctorView>> GetDoctors(int count, int offset)
		{
			// For example, count 20 and offset 40 yield active doctors 41 to 60 in name order.
			return _dataContextService.QueryWrapper.QueryAsync<DoctorView>(DoctorsQuery, count, offset);
		}

		public async Task<DoctorView> GetDoctorView(string doctorId)
		{
			var doctors = await _dataContextService.QueryWrapper.QueryAsync<DoctorView>(DoctorViewQuery, doctorId);
			// An unknown id gives an empty list, so the result is null.
			return doctors.FirstOrDefault();
		}

		public async Task<DoctorFioView> GetOrderDoctor(string doctorId)
		{
			var doctors = await _dataContextService.QueryWrapper.QueryAsync<DoctorFioView>(GetOrderSelectedDoctor, doctorId);
			// Skips null elements; yields null when no row matches.
			return doctors.FirstOrDefault(x => x != null);
		}

		public Task<List<DoctorEntity>> GetDoctors(IEnumerable<string> ids)
		{
			// Matches doctors whose Id appears in ids; the order of the result is not arranged
			// here.
			return _dataContextService.DoctorsRepository.GetAll(x => ids.Contains(x.Id));
		}

		public Task<List<DoctorView>> SearchDoctors(string query, int count, int offset, string regionId = null, string cityId = null, bool? isActive = null)
		{
			if (query == null)
				query = string.Empty;
			// Repeated spaces give no empty parts. A null or empty query becomes one empty part
			// with the pattern "%%", which matches every row.
			var queryParts = query.SearchWords();
			var parameters = new List<object>();
			// Each word adds four LIKE conditions, and all words are joined by OR, so a doctor
			// matching any single word is returned. For example, "ivan 067" gives eight conditions
			// and eight parameters.
			var searchPart = string.Join(" OR ", queryParts.Select(queryPart => "UPPER(Name) LIKE ? OR UPPER(LastName) LIKE ? OR UPPER(PaternalName) LIKE ? OR Phone LIKE ?"));
			foreach (var queryPart in queryParts)
			{
				// These four adds must follow the order of the four ? markers above. Names are
				// upper-cased to match the UPPER calls, while Phone is matched as typed.
				parameters.Add($"%{queryPart.ToUpper()}%");
				parameters.Add($"%{queryPart.ToUpper()}%");
				parameters.Add($"%{queryPart.ToUpper()}%");
				parameters.Add($"%{queryPart}%");
			}
			// The parentheses keep the OR chain together, so each AND filter added below applies
			// to every alternative.
			searchPart = $"({searchPart})";
			if (!string.IsNullOrEmpty(cityId))
			{
				searchPart += " AND CityId = ?";
				parameters.Add(cityId);
			}

			if (isActive.HasValue)
			{
				// The flag is written into the SQL as a literal 1 or 0, so no parameter is added
				// for it.
				searchPart += $" AND IsActive = {(isActive.Value ? 1 : 0)}";
			}

			if (!string.IsNullOrEmpty(regionId))
			{
				// Order matters here: fragment parameters, then region, count and offset, matching
				// the ? order in the region template.
				parameters.Add(regionId);
				parameters.Add(count);
				parameters.Add(offset);
				return _dataContextService.QueryWrapper.QueryAsync<DoctorView>(string.Format(SearchDoctorsWithRegionQuery, searchPart), parameters.ToArray());
			}
			parameters.Add(count);
			parameters.Add(offset);
			return _dataContextService.QueryWrapper.QueryAsync<DoctorView>(string.Format(SearchDoctorsQuery, searchPart), parameters.ToArray());
		}

		public Task<List<DoctorFioView>> SearchDoctorsForAutoComplete(string query)
		{
			if (query == null)
				query = string.Empty;
			// Splits on single spaces and drops blank parts, so "a  b" gives two words.
			var queryParts = query.Split(' ');
			queryParts = queryParts.Where(x => !string.IsNullOrWhiteSpace(x)).ToArray();
			var parameters = new List<object>();
			var searchPart = string.Empty;
			// A word's position picks its column: the first is matched against LastName, the
			// second against Name, the third against PaternalName, and the fourth and later
			// against any of the three. For example, "Shevchenko Taras" gives (UPPER(LastName)
			// LIKE ?) AND (UPPER(Name) LIKE ?) with %SHEVCHENKO% and %TARAS%.
			for (int i = 0; i < queryParts.Length; i++)
			{
				var pattern = $"%{queryParts[i].ToUpper()}%";
				if (i == 0)
				{
					searchPart += "(UPPER(LastName) LIKE ?)";
					parameters.Add(pattern);
				}
				else if (i == 1)
				{
					searchPart += "(UPPER(Name) LIKE ?)";
					parameters.Add(pattern);
				}
				else if (i == 2)
				{
					searchPart += "(UPPER(PaternalName) LIKE ?)";
					parameters.Add(pattern);
				}
				else
				{
					searchPart += "(UPPER(Name) LIKE ? OR UPPER(LastName) LIKE ? OR UPPER(PaternalName) LIKE ?)";
					parameters.Add(pattern);
					parameters.Add(pattern);
					parameters.Add(pattern);
				}

				// Joins the conditions with AND, adding none after the last word.
				if (queryParts.Length - i > 1)
				{
					searchPart += " AND ";
				}
			}
			// With no words the fragment is (1 = 1) and there are no parameters, so every active
			// doctor is returned.
			searchPart = string.IsNullOrEmpty(searchPart) ? "(1 = 1)" : $"({searchPart})";
			return _dataContextService.QueryWrapper.
				QueryAsync<DoctorFioView>(string.Format(SearchDoctorsForAutoCompleteQuery, searchPart), parameters.ToArray());
		}
	}
}
