/*
 * Pulls changed materials from the API into the local Materials table, one page at a time.
 * SyncMaterials reads the newest stored LastUpdated and passes it to SyncRecursiveMaterials, which
 * fetches items updated after that stamp, stores them, and calls itself with the page's highest
 * stamp until a short page arrives. Exceptions go to the exception handler and yield false.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Platform;
using welbeTra.Core.Common.Abstractions;
using welbeTra.Core.Common.Database.Abstractions;
using welbeTra.Core.Settings;
using welbeTra.Core.Units.Materials.API.Abstractions;
using welbeTra.Core.Units.Materials.Mappers;
using welbeTra.Core.Units.Materials.Services.Abstractions;

namespace welbeTra.Core.Units.Materials.Services.Implementation
{
	internal class MaterialsSyncService : IMaterialsSyncService
	{
		private readonly ISyncDataContextService _syncDataContextService;
		private readonly IMaterialsApiService _materialsApiService;
		private readonly IDataContextService _dataContextService;

		public MaterialsSyncService(
			ISyncDataContextService syncDataContextService,
			IMaterialsApiService materialsApiService,
			IDataContextService dataContextService
		)
		{
			_syncDataContextService = syncDataContextService;
			_materialsApiService = materialsApiService;
			_dataContextService = dataContextService;
		}

		public async Task<bool> SyncMaterials()
		{
			try
			{
				// IFNULL turns an empty table into 0, so the first sync asks for everything
				// updated after stamp 0.
				var from = await _dataContextService
					.MaterialsRepository
					.ExecuteScalarAsync<long>(
						"SELECT IFNULL(MAX(LastUpdated), 0) FROM Materials"
					);

				return await SyncRecursiveMaterials(from);
			}
			catch (Exception e)
			{
				Mvx.Resolve<IExceptionHandlerService>().HandleException(e);
				return false;
			}
		}

		private async Task<bool> SyncRecursiveMaterials(long from)
		{
			var apiResult = await _materialsApiService.GetUpdatedMaterials(from).ConfigureAwait(false);

			if (!apiResult.OperationSucceeded)
				return false;

			var materials = apiResult.Result.Materials;

			await _syncDataContextService
				.MaterialsEntitySyncService
				.InsertOrUpdate(materials.ToEntities())
				.ConfigureAwait(false);

			// A page shorter than DefaultPageSize counts as the last one: if the size were 100, 37
			// items end the run, while exactly 100 items fetch another page.
			if (materials.Count() < AppSettings.DefaultPageSize)
				return true;

			return await SyncRecursiveMaterials(materials.Max(x => x.LastUpdated));
		}
	}
}
