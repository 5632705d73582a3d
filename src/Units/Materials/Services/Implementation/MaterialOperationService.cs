/*
 * Creates and edits materials by calling the remote materials API first and mirroring each
 * accepted change into the local sync store. Once the local write has been awaited, the joined
 * material view is read back through the cache service and broadcast on the internal notification
 * hub. A failed API call returns an unsuccessful result before any local write or notification
 * takes place.
 */
namespace welbeTra.Core.Units.Materials.Services.Implementation
{
    using System.Linq;
    using System.Threading.Tasks;
    using welbeTra.Core.Common.Abstractions;
    using welbeTra.Core.Common.Database.Abstractions;
    using welbeTra.Core.Common.Models;
    using welbeTra.Core.Units.Materials.API.Abstractions;
    using welbeTra.Core.Units.Materials.DbViews;
    using welbeTra.Core.Units.Materials.Entities;
    using welbeTra.Core.Units.Materials.Mappers;
    using welbeTra.Core.Units.Materials.Models;
    using welbeTra.Core.Units.Materials.Services.Abstractions;

    public class MaterialOperationService : IMaterialOperationService
    {
        private readonly ISyncDataContextService _syncDataContextService;

        private readonly IInternalNotificationHubService _internalNotificationHubService;

        private readonly IMaterialsCacheService _materialsCacheService;

        private readonly IMaterialsApiService _materialsApiService;

        public MaterialOperationService(ISyncDataContextService syncDataContextService, IInternalNotificationHubService internalNotificationHubService,
            IMaterialsCacheService materialsCacheService, IMaterialsApiService materialsApiService)
        {
            _syncDataContextService = syncDataContextService;
            _internalNotificationHubService = internalNotificationHubService;
            _materialsCacheService = materialsCacheService;
            _materialsApiService = materialsApiService;
        }

        public async Task<TryResult<string>> CreateMaterial(Material materialData)
        {
            var createMaterialRequestModel = await _materialsApiService.AddMaterial(materialData);
            if (!createMaterialRequestModel.OperationSucceeded)
            {
                return TryResult.Unsucceed<string>();
            }
            // The new Id is assigned by the API response and copied onto the caller's object, so
            // the mapped entity and the view lookup both use the server-side key.
            var materialId = createMaterialRequestModel.Result.Id;
            materialData.Id           = materialId;
            // The local write is awaited before the view is queried, so the lookup below runs only
            // after the row has been stored.
            await _syncDataContextService.MaterialsEntitySyncService.InsertOrUpdateWithoutTime(new [] { MaterialMapper.ToEntity(materialData) }.ToList());
            var internalHub = _internalNotificationHubService;
            // The view adds the category name and category Id to the entity fields, which is why
            // it is read back rather than built from materialData.
            var material = await _materialsCacheService.GetMaterialView(materialId);
            internalHub.MaterialsChanged(new[] { material });
            // On success the result carries an empty string, not the new Id; callers needing the
            // Id can read it from materialData.
            return TryResult.Create(true, string.Empty);
        }

        public async Task<TryResult<string>> UpdateMaterial(Material materialData)
        {
            var updateMaterialRequestModel  = await _materialsApiService.EditMaterial(materialData);
            if (!updateMaterialRequestModel.OperationSucceeded)
            {
                return TryResult.Unsucceed<string>();
            }
            
            // Unlike creation, the Id already on materialData is used unchanged, so the caller
            // must pass the Id of an existing material.
            await _syncDataContextService.MaterialsEntitySyncService.InsertOrUpdateWithoutTime(new MaterialEntity[] { MaterialMapper.ToEntity(materialData) }.ToList());
            var internalHub = _internalNotificationHubService;
            var material = await _materialsCacheService.GetMaterialView(materialData.Id);
            internalHub.MaterialsChanged(new[] { material });
            return TryResult.Create(true, string.Empty);
        }
    }
}
