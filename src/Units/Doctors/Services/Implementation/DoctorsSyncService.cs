/*
 * Pulls changed doctors from the server page by page and writes them into local storage.
 * SyncDoctors finds the newest stored LastUpdated. SyncRecursiveDoctors then fetches doctors
 * changed after it, upserts their rows, replaces their clinic links, and calls itself with the
 * page's highest stamp until a short page arrives. Exceptions go to the exception handler and
 * yield false.
 */
using System;
using System.Linq;
using welbeTra.Core.Common.Abstractions;
using welbeTra.Core.Common.Database.Abstractions;
using welbeTra.Core.Settings;
using welbeTra.Core.Units.Doctors.API.Abstractions;
using welbeTra.Core.Units.Doctors.Mappers;
using welbeTra.Core.Units.Doctors.Services.Abstractions;
using System.Threading.Tasks;
using MvvmCross.Platform;

namespace welbeTra.Core.Units.Doctors.Services.Implementation
{
	internal class DoctorsSyncService : IDoctorsSyncService
	{
		private readonly ISyncDataContextService _syncDataContextService;
		private readonly IDoctorsApiService _doctorsApiService;
		private readonly IDataContextService _dataContextService;

		public DoctorsSyncService(ISyncDataContextService syncDataContextService, IDoctorsApiService doctorsApiService, IDataContextService dataContextService)
		{
			_syncDataContextService = syncDataContextService;
			_doctorsApiService = doctorsApiService;
			_dataContextService = dataContextService;
		}

		public async Task<bool> SyncDoctors()
		{
			try
			{
				// IFNULL turns an empty table's NULL maximum into 0, so the first sync asks for
				// every doctor changed after 0.
				var lastUpdated = await _dataContextService.DoctorsRepository.ExecuteScalarAsync<long>("SELECT IFNULL(MAX(LastUpdated), 0) FROM Doctors");
				return await SyncRecursiveDoctors(lastUpdated);
			}
			catch (Exception exception)
			{
				Mvx.Resolve<IExceptionHandlerService>().HandleException(exception);
				return false;
			}
		}

		private async Task<bool> SyncRecursiveDoctors(long from)
		{
			var response = await _doctorsApiService.GetUpdatedDoctors(from).ConfigureAwait(false);
			// A failed request ends with false, but pages already written stay stored.
			if (!response.OperationSucceeded) return false;

			var doctors = response.Result.Doctors;

			await _syncDataContextService.DoctorsEntitySyncService.InsertOrUpdate(doctors.ToEntities()).ConfigureAwait(false);

			// Links are deleted by doctor id before inserting, so a doctor whose clinics changed
			// loses its old links instead of gaining duplicates.
			await _syncDataContextService.DoctorClinicsEntitySyncService.Delete(doctors.Select(x => x.Id).ToList());
			await _syncDataContextService.DoctorClinicsEntitySyncService.Insert(doctors.ToDoctorClinicEntities());

			// A page shorter than DefaultPageSize is the last one. For example, with a size of
			// 100, a page of 40 stops here, while a page of exactly 100 fetches again from the
			// largest stamp and can end on an empty page.
			if (doctors.Count() < AppSettings.DefaultPageSize) return true;
			return await SyncRecursiveDoctors(doctors.Max(x => x.LastUpdated));
		}
	}
}
