/*
 * Maps each material operation onto a single POST through the injected private REST service. Each
 * method returns that service's TryApiResult task without awaiting it, so the caller awaits it and
 * inspects the result. No state is held besides the service, so the calls need no particular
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
	/// Sends material requests to resource 311; the command name picks the operation.
	/// </summary>
	public class MaterialsApiService : IMaterialsApiService
	{
		#region Fields

		/// <summary>
		/// This is the only dependency, and every request in the class goes through it.
		/// </summary>
		private readonly IPrivateRestApiService _privateRestApiService;

		#endregion

		#region Constructor

		public MaterialsApiService(IPrivateRestApiService privateRestApiService)
		{
			_privateRestApiService = privateRestApiService;
		}

		#endregion

		#region Methods

		/// <summary>
		/// The timestamp is wrapped in GetUpdatedMaterialsData. The reply shares
		/// GetMaterialsResponse with the lookup by ids.
		/// </summary>
		public Task<TryApiResult<GetMaterialsResponse>> GetUpdatedMaterials(long updatedTimestamp)
		{
			// The enum value is cast to int and then to string, so the resource goes out as its
			// number in text.
			return _privateRestApiService.TryPostAsync<GetUpdatedMaterialsData, GetMaterialsResponse>(new GetUpdatedMaterialsData(updatedTimestamp),
				((int)ApiType.Material).ToString(), MaterialsApiCommand.GetUpdatedMaterials.Name);
		}

		public Task<TryApiResult<GetMaterialsResponse>> GetMaterials(List<string> ids)
		{
			// The ids list is wrapped in GetMaterialsData unchanged.
			return _privateRestApiService.TryPostAsync<GetMaterialsData, GetMaterialsResponse>(new GetMaterialsData(ids),
				((int)ApiType.Material).ToString(), MaterialsApiCommand.GetMaterials.Name);
		}

		/// <summary>
		/// Add and edit post the whole Material and share one response type; the server assigns the
		/// id of a new one.
		/// </summary>
		public Task<TryApiResult<AddEditMaterialResponse>> AddMaterial(Material addEditMaterialData)
		{
			return _privateRestApiService.TryPostAsync<Material, AddEditMaterialResponse>(addEditMaterialData,
				((int)ApiType.Material).ToString(), MaterialsApiCommand.AddMaterial.Name);
		}

		public Task<TryApiResult<AddEditMaterialResponse>> EditMaterial(Material materialData)
		{
			// This differs from AddMaterial only in the command name sent with the same Material
			// body.
			return _privateRestApiService.TryPostAsync<Material, AddEditMaterialResponse>(materialData,
				((int)ApiType.Material).ToString(), MaterialsApiCommand.EditMaterial.Name);
		}

		#endregion
	}
}
