/*
 * Reads patient records from the local database through the injected data context service, using
 * SQL text held in readonly fields with ? placeholders. Single-record and paging methods bind
 * their arguments directly to these placeholders. The two search methods first build a WHERE
 * fragment from the typed words and insert it into a template with string.Format. They then pass a
 * parameter list whose order must match the placeholders they generated. No state is kept besides
 * the injected service.
 */
using MvvmCross;
using System.Threading.Tasks;
using welbeTra.Core.Common.Database.Abstractions;
using welbeTra.Core.Units.Patients.Entities;
using System.Collections.Generic;
using System.Linq;
using welbeTra.Core.Common.Database.DbView;
using welbeTra.Core.Units.Patients.DBViews;
using welbeTra.Core.Common.Extensions;

namespace welbeTra.Core.Units.Patients.Services.Implementations
{
    internal class PatientCacheService : Abstractions.IPatientCacheService
    {
        readonly IDataContextService _dataContextService;
        /// <summary>
        /// The same RAWNUMBER function is applied to the stored phone and to the argument before
        /// LIKE; GetPatientByNumber adds no % wildcards, so the caller's string is the whole
        /// pattern.
        /// </summary>
        readonly string GetPatientByPhoneNumber = "SELECT * FROM Patients patient WHERE RAWNUMBER(patient.Phone) LIKE RAWNUMBER(?)";

        readonly string GetPatientString = "SELECT * FROM Patients WHERE Id = ?";

        /// <summary>
        /// The inner query sorts by LastName before LIMIT ? OFFSET ? is applied, so the first
        /// parameter is the page size and the second the number of rows to skip.
        /// </summary>
        readonly string GetPatientsString = "SELECT * FROM (SELECT * FROM Patients ORDER BY LastName)  LIMIT ? OFFSET ?";

        /// <summary>
        /// {0} receives the OR-joined conditions built by SearchPatients; because LIMIT and OFFSET
        /// placeholders come after it, count and offset must be the last two parameters.
        /// </summary>
        readonly string SearchPatientsString = "SELECT * FROM (SELECT * FROM(SELECT * FROM Patients where {0}) ORDER BY LastName)  LIMIT ? OFFSET ?";
        readonly string GetOrderSelectedPatient = @"SELECT
                patient.Id as Id,
                patient.LastName as LastName,
                patient.Name as Name,
                patient.PaternalName as PaternalName,
                patient.Birthday as Birthday,
                patient.Gender as Gender,               
				patient.Email as Email

             FROM Patients patient WHERE patient.Id = ?";

        /// <summary>
        /// {0} receives the AND-joined conditions built by SearchPatientsForAutoComplete; results
        /// are ordered by LastName with the UTF8CI collation and capped at 10 rows.
        /// </summary>
        readonly string SearchPatientsForAutoCompleteQuery = @"SELECT
                patient.Id as Id,
                patient.LastName as LastName,
                patient.Name as Name,
                patient.PaternalName as PaternalName,
                patient.Birthday as Birthday,
                patient.Gender as Gender,               
				patient.Email as Email
             FROM (SELECT * FROM (SELECT * FROM Patients WHERE {0}) ORDER BY LastName collate UTF8CI) patient
             LIMIT 10";

        /// <summary>
        /// Because the WHERE clause tests relation columns, patients with no relationship row
        /// involving the given id are dropped, and the given patient itself is excluded by the
        /// first condition.
        /// </summary>
        readonly string GetRelationshipPatient = @"select 
                                                             patient.Id as Id,
                                                             patient.Name as Name,
                                                             patient.LastName as LastName,
                                                             patient.PaternalName as PaternalName,
                                                             patient.Gender as Gender,
                                                             relation.Type as Type,
                                                             relation.PatientId as MainPatientId,
                                                             relation.PatientRelatedId as RelatedPatientId
                                                        from Patients patient
                                                        left join Relationships relation on (relation.PatientId = patient.Id OR relation.PatientRelatedId = patient.Id) 
                                                        where patient.Id <> ? AND (relation.PatientId = ? OR relation.PatientRelatedId = ?)";

        public PatientCacheService(IDataContextService dataContextService)
        {
            _dataContextService = dataContextService;
        }

        public async Task<PatientEntity> GetPatient(string patientId)
        {
            var result = await _dataContextService.PatientRepository.QueryAsync(GetPatientString, patientId);

            // Yields null when no row has the id.
            var patient = result.FirstOrDefault();
            return patient;
        }

        public Task<List<PatientEntity>> GetPatients(int count, int offset)
        {
            return _dataContextService.QueryWrapper.QueryAsync<PatientEntity>(GetPatientsString, count, offset);
        }

        public Task<List<PatientEntity>> SearchPatients(string query, int count, int offset)
        {
            string _query = query;
            // Curly apostrophes are turned into straight ones before the words become LIKE
            // patterns.
            if (query.Contains("’"))
            {
                _query = query.Replace("’", "'");
            }
            string[] elements = _query.SearchWords();
            // Each word yields four LIKE tests, and all groups are OR-joined, so a row matches if
            // any word appears in any of the four columns; two words give eight placeholders.
            var queryCombo = string.Join(" OR ", elements.Select(queryPart => "Name LIKE ? OR LastName LIKE ? OR PaternalName LIKE ? OR Phone LIKE ?"));

            var parameters = new List<object>();
            // Parameters are added in placeholder order: four copies of "%word%" per word, then
            // count and offset.
            foreach (var queryPart in elements)
            {
                var pattern = $"%{queryPart}%";
                parameters.Add(pattern);
                parameters.Add(pattern);
                parameters.Add(pattern);
                parameters.Add(pattern);
            }
            parameters.Add(count);
            parameters.Add(offset);

            return _dataContextService.QueryWrapper.QueryAsync<PatientEntity>(string.Format(SearchPatientsString, queryCombo), parameters.ToArray());
        }

        public async Task<PatientFioView> GetPatientForOrder(string patientId)
        {
            var result = await _dataContextService.QueryWrapper.QueryAsync<PatientFioView>(GetOrderSelectedPatient, patientId);
            // Tolerates a null result list and skips null entries.
            return result?.FirstOrDefault(x => x != null);
        }

        public async Task<PatientEntity> GetPatientByNumber(string phoneNumber)
        {
            // A null phone is bound as an empty string.
            var result = await _dataContextService.QueryWrapper.QueryAsync<PatientEntity>(GetPatientByPhoneNumber, phoneNumber ?? string.Empty);
            var patient = result?.FirstOrDefault();

            return patient;
        }

        public Task<List<PatientFioView>> SearchPatientsForAutoComplete(string query)
        {
            if (query == null)
                query = string.Empty;
            string _query = query;
            if (query.Contains("’"))
            {
                _query = query.Replace("’", "'");
            }
            // Splitting on single spaces leaves empty pieces for repeated spaces, which the next
            // step removes.
            string[] elements = _query.Split(' ');

            elements = elements.Where(x => !string.IsNullOrWhiteSpace(x))
                               .ToArray();
            // An empty or whitespace-only query returns an empty list without querying the
            // database.
            if (elements.Length == 0)
                return Task.FromResult(new List<PatientFioView>());
            var queryConditions = string.Empty;
            var parameters = new List<object>();

            // Word position picks the column. The first word is tested against LastName, the
            // second against Name and the third against PaternalName. Later words may match any of
            // the three. For "ivanov petr", this yields ((UPPER(LastName) LIKE ?) AND (UPPER(Name)
            // LIKE ?)) with "%IVANOV%" and "%PETR%".
            for (int i = 0; i < elements.Length; i++)
            {
                // The word is upper-cased and compared against UPPER(column), making the match
                // case-insensitive.
                var pattern = $"%{elements[i].ToUpper()}%";
                if (i == 0)
                {
                    queryConditions += "(UPPER(LastName) LIKE ?)";
                    parameters.Add(pattern);
                }
                else if (i == 1)
                {
                    queryConditions += "(UPPER(Name) LIKE ?)";
                    parameters.Add(pattern);
                }
                else if (i == 2)
                {
                    queryConditions += "(UPPER(PaternalName) LIKE ?)";
                    parameters.Add(pattern);
                }
                else
                {
                    queryConditions += "(UPPER(Name) LIKE ? OR UPPER(LastName) LIKE ? OR UPPER(PaternalName) LIKE ?)";
                    parameters.Add(pattern);
                    parameters.Add(pattern);
                    parameters.Add(pattern);
                }

                // Adds AND between conditions but not after the last one, so every word must
                // match.
                if (elements.Length - i > 1)
                    queryConditions += " AND ";
            }

            // Wraps the whole condition so it forms a single expression inside the template's
            // WHERE.
            queryConditions = $"({queryConditions})";

            return _dataContextService.QueryWrapper.QueryAsync<PatientFioView>(string.Format(SearchPatientsForAutoCompleteQuery, queryConditions), parameters.ToArray());
        }

        public Task<List<PatientView>> GetPatientRelationships(string patientId)
        {
            // The same id fills all three placeholders: the self-exclusion and both sides of the
            // relationship.
            return _dataContextService.QueryWrapper.QueryAsync<PatientView>(GetRelationshipPatient, patientId,patientId,patientId);
        }

        public Task<List<PatientEntity>> GetPatients(IEnumerable<string> ids)
        {
            // Filters through the repository with a predicate testing membership in ids.
            return _dataContextService.PatientRepository.GetAll(x => ids.Contains(x.Id));
        }
    }
}
