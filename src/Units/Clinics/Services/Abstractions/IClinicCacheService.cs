/*
 * Local clinic reads: paged lists and searches return ClinicView rows, and single lookups return
 * an entity or a view. Autocomplete and per-doctor queries return ClinicNameView.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using welbeTra.Core.Units.Clinics.DbView;
using welbeTra.Core.Units.Clinics.Entities;

namespace welbeTra.Core.Units.Clinics.Services.Abstractions
{
    public interface IClinicCacheService
    {
        Task<List<ClinicView>> GetClinics(int count, int offset);

        Task<ClinicEntity> GetClinic(string clinicId);

        /// <summary>
        /// Pages with count and offset like GetClinics. regionId, cityId and isActive default to
        /// null, so callers may leave them out.
        /// </summary>
        Task<List<ClinicView>> SearchClinics(string query, int count, int offset, string regionId = null,
            string cityId = null, bool? isActive = null);

        Task<ClinicView> GetClinicView(string clinicId);

        Task<List<ClinicNameView>> SearchClinicsForAutocomplete(string query);

        Task<List<ClinicNameView>> GetClinicsForDoctor(string doctorId);
    }
}
