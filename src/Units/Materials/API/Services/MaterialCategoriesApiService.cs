/*
 * Turns each material category operation into one POST through the injected private REST service.
 * The input is sent either wrapped in a request object or as the category itself. The service's
 * TryApiResult task is returned without being awaited, so the caller awaits it and reads the
 * outcome. The class keeps no state besides that service, so its methods may be called in any
 * order.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using welbeTra.Core.Common.Models;
using welbeTra.Core.Common.Network.Rest.Enums;
using welbeTra.Core.Common.Network.Rest.RestApi.Abstractions;
using welbeTra.Core.Units.Materials.API.Abstractions;
using welbeTra.Core.Units.Materials.DTO;
using welbeTra.Core.Units.Materials.Models;

namespace welbeTra.Core.Units.Materials.API.Services
{
	/// <summary>
	/// Sends material category requests to resource 314; the command name picks the operation.
	/// </summary>
	public class MaterialCategoriesApiService : IMaterialCategoriesApiService
	{
		#region Fields

		private readonly IPrivateRestApiService _privateRestApiService;

		#endregion

		#region Constructor

		public MaterialCategoriesApiService(IPrivateRestApiService privateRestApiService)
		{
			_privateRestApiService = privateRestApiService;
		}

		#endregion

		#region Methods

		/// <summary>
		/// The timestamp is wrapped in GetUpdatedMaterialCategoriesData. The reply uses the same
		/// response type as the lookup by ids, so callers read both the same way.
		/// </summary>
		public Task<TryApiResult<GetMaterialCategoriesResponse>> GetUpdatedMaterialCategories(long timestamp)
		{
			// The enum value is cast to int and then turned into text, so the resource is sent as
			// digits, not as the member name.
			return _privateRestApiService.TryPostAsync<GetUpdatedMaterialCategoriesData, GetMaterialCategoriesResponse>(new GetUpdatedMaterialCategoriesData(timestamp),
				((int)ApiType.MaterialCategories).ToString(), MaterialCategoriesApiCommand.GetUpdatedMaterialCategories.Name);
		}

		/// <summary>
		/// The ids list goes into the request object as given.
		/// </summary>
		public Task<TryApiResult<GetMaterialCategoriesResponse>> GetMaterialCategories(List<string> ids)
		{
			return _privateRestApiService.TryPostAsync<GetMaterialCategoriesData, GetMaterialCategoriesResponse>(new GetMaterialCategoriesData(ids),
				((int)ApiType.MaterialCategories).ToString(), MaterialCategoriesApiCommand.GetMaterialCategories.Name);
		}

		/// <summary>
		/// Add and edit post the MaterialCategory itself, with no wrapper, and share
		/// AddEditMaterialCategoryResponse. Only the command name differs between them.
		/// </summary>
		public Task<TryApiResult<AddEditMaterialCategoryResponse>> AddMaterialCategory(MaterialCategory addEditMaterialCategoryData)
		{
			return _privateRestApiService.TryPostAsync<MaterialCategory, AddEditMaterialCategoryResponse>(addEditMaterialCategoryData,
				((int)ApiType.MaterialCategories).ToString(), MaterialCategoriesApiCommand.AddMaterialCategory.Name);
		}

		public Task<TryApiResult<AddEditMaterialCategoryResponse>> EditMaterialCategory(MaterialCategory materialCategoryData)
		{
			return _privateRestApiService.TryPostAsync<MaterialCategory, AddEditMaterialCategoryResponse>(materialCategoryData,
				((int)ApiType.MaterialCategories).ToString(), MaterialCategoriesApiCommand.EditMaterialCategory.Name);
		}

		#endregion
	}
}
