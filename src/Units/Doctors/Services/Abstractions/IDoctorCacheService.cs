/*
 * Local doctor reads: paged lists and searches return DoctorView. Lookups by id return an entity,
 * a view or a DoctorFioView, and a batch query returns entities for many ids.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using welbeTra.Core.Common.Database.DbView;
using welbeTra.Core.Units.Doctors.DbViews;
using welbeTra.Core.Units.Doctors.Entities;

namespace welbeTra.Core.Units.Doctors.Services.Abstractions
{
    public interface IDoctorCacheService
    {
        Task<List<DoctorView>> GetDoctors(int count, int offset);

        Task<DoctorEntity> GetDoctor(string doctorId);
       
        Task<DoctorView> GetDoctorView(string doctorId);

        Task<List<DoctorFioView>> SearchDoctorsForAutoComplete(string query);

        /// <summary>
        /// Pages with count and offset like GetDoctors. regionId, cityId and isActive default to
        /// null, so callers may leave them out.
        /// </summary>
        Task<List<DoctorView>> SearchDoctors(string query, int count, int offset, string regionId = null,
            string cityId = null, bool? isActive = null);

        Task<DoctorFioView> GetOrderDoctor(string doctorId);

        Task<List<DoctorEntity>> GetDoctors(IEnumerable<string> ids);
    }
}
