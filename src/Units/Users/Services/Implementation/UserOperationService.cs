using welbeTra.Core.Common.Abstractions;
using welbeTra.Core.Common.Database.Abstractions;
using welbeTra.Core.Common.Models;
using welbeTra.Core.Units.Users.API.Abstractions;
using welbeTra.Core.Units.Users.DbViews;
using welbeTra.Core.Units.Users.DTO;
using welbeTra.Core.Units.Users.Entities;
using welbeTra.Core.Units.Users.Mappers;
using welbeTra.Core.Units.Users.Models;
using welbeTra.Core.Units.Users.Services.Abstractions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace welbeTra.Core.Units.Users.Services.Implementation
{
    /// <summary>
    /// Every operation calls the remote API first and touches the local store only on success.
    /// Steps run one after another, so a failure in the middle leaves the earlier writes in place.
    /// The users changed notification is sent last, once all writes have completed.
    /// </summary>
    public class UserOperationService : IUserOperationService
    {
        /// <summary>
        /// Servicio que maneja la sincronización de datos
        /// </summary>
        private readonly ISyncDataContextService _syncDataContextService;

        /// <summary>
        /// Servicio de notificaciones internas del sistema
        /// </summary>
        private readonly IInternalNotificationHubService _internalNotificationHubService;

        /// <summary>
        /// Servicio para consultar usuarios
        /// </summary>
        private readonly IUserCacheService _userCacheService;

        /// <summary>
        /// Servicio para realizar peticiones api relacionadas a usuarios
        /// </summary>
        private readonly IUsersApiService _usersApiService;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="syncDataContextService"></param>
        /// <param name="internalNotificationHubService"></param>
        /// <param name="userCacheService"></param>
        /// <param name="usersApiService"></param>
        public UserOperationService(ISyncDataContextService syncDataContextService,
            IInternalNotificationHubService internalNotificationHubService,
            IUserCacheService userCacheService,
            IUsersApiService usersApiService)
        {
            // No null check is done here. A missing dependency shows up only when CreateUser or
            // UpdateUser first uses it.
            _syncDataContextService = syncDataContextService;
            _internalNotificationHubService = internalNotificationHubService;
            _userCacheService = userCacheService;
            _usersApiService = usersApiService;
        }

        /// <summary>
        /// Crear usuario
        /// </summary>
        /// <param name="userData"></param>
        /// <returns></returns>
        public async Task<TryResult<string>> CreateUser(User userData)
        {
            //Se llama a la api
            TryApiResult<AddEditUserResponse> resultApi = await _usersApiService.AddUser(userData);

            //Si la operacion no fue exitosa se retorna
            if (!resultApi.OperationSucceeded) 
                return TryResult.Create(false, resultApi.ErrorKey);

            // The remote service assigns the id, so it is copied onto userData before any mapping.
            // Every local record written below is keyed by this id, and UsersChanged is raised
            // with it.
            string Id = resultApi.Result.Id;
            userData.Id = Id;

            //Se mapea el usuario y se inserta/actualiza en bd
            await _syncDataContextService.UsersEntitySyncService.InsertOrUpdateWithoutTime(new List<UserEntity>()
            {
                UserMapper.ToEntity(userData)
            });

            //Se mapea el perfil del usuario y se inserta/actualiza en bd
            await _syncDataContextService.UserProfilesEntitySyncService.InsertOrUpdateWithoutTime(new List<UserProfileEntity>()
            {
                UserProfileMapper.ToEntity(userData.Profile,Id)
            });

            //Si se estableció la zona de servicio del usuario, se inserta
            if (userData.ServiceZone != null)
            {
                //Se mapea la zona de servicio del usuario y se inserta/actualiza en bd
                await _syncDataContextService.ServiceZoneEntitySyncService.InsertOrUpdate(new List<ServiceZoneEntity>()
                {
                    ServiceZoneMapper.ToEntity(userData.ServiceZone,Id)
                });
            }

            //Se mapean las direcciones del usuario y se inserta/actualiza en bd 
            await _syncDataContextService.UserAddressEntitySyncService.InsertOrUpdate(userData.Addresses == null ? null : UserAddressMapper.ToEntities(userData.Addresses, Id));

            //Se inserta cada departamento al que pertenece el usuario
            await _syncDataContextService.UserDepartmentEntitySyncService.Delete(new List<string> { userData.Id }).ConfigureAwait(false);

            // Departments are deleted by user id and then re-inserted from DepartmentIds. On
            // create this makes the local set match the request even if rows already exist for
            // this id. ToList runs the mapper once, before the insert starts.
            await _syncDataContextService.UserDepartmentEntitySyncService.InsertOrUpdate(UserDepartmentMapper.ToEntities(userData.DepartmentIds, userData.Id).ToList())
                .ConfigureAwait(false);

            //Se lanza mensaje para indicar que hubo un cambio en la entidad de Usuario
            _internalNotificationHubService.UsersChanged(new[] { await _userCacheService.GetUserView(Id) });

            // Success carries an empty string as its value. Failures carry the API error key
            // instead, and no local record is written when the API call fails.
            return TryResult.Create(true,string.Empty);
        }

        /// <summary>
        /// Actualizar usuario
        /// </summary>
        /// <param name="userData"></param>
        /// <returns></returns>
        public async Task<TryResult<string>> UpdateUser(User userData)
        {
            //Se llama a la api
            TryApiResult<AddEditUserResponse> resultApi = await _usersApiService.EditUser(userData);

            //Si la operacion no fue exitosa se retorna
            if (!resultApi.OperationSucceeded)
                return TryResult.Create(false, resultApi.ErrorKey);
            
            //Se mapea el usuario y se inserta/actualiza en bd
            await _syncDataContextService.UsersEntitySyncService.InsertOrUpdateWithoutTime(new List<UserEntity>()
            {
                UserMapper.ToEntity(userData)
            });

            //Se mapea el perfil del usuario y se inserta/actualiza en bd
            await _syncDataContextService.UserProfilesEntitySyncService.InsertOrUpdateWithoutTime(new List<UserProfileEntity>()
            {
                UserProfileMapper.ToEntity(userData.Profile,userData.Id)
            });

            //Se realiza la operacion de borrar la zona de servicio que tiene el usuario. Para evitar que ocurran conflictos en la inserción 
            await _syncDataContextService.ServiceZoneEntitySyncService.Delete(new List<string>() { userData.Id });

            //Si se estableció la zona de servicio del usuario, se inserta
            if (userData.ServiceZone!=null)
            {
                //Se mapea la zona de servicio del usuario y se inserta/actualiza en bd
                await _syncDataContextService.ServiceZoneEntitySyncService.InsertOrUpdate(new List<ServiceZoneEntity>()
                {
                    ServiceZoneMapper.ToEntity(userData.ServiceZone,userData.Id)
                });
            }

            //Se realiza la operacion de borrar las direcciones que tiene el usuario. Para evitar que ocurran conflictos en la inserción 
            await _syncDataContextService.UserAddressEntitySyncService.Delete(new List<string> {userData.Id});

            //Se mapean las direcciones del usuario y se inserta/actualiza en bd 
            await _syncDataContextService.UserAddressEntitySyncService.InsertOrUpdate(userData.Addresses == null ? null : UserAddressMapper.ToEntities(userData.Addresses,userData.Id));

            //Se inserta cada departamento al que pertenece el usuario
            await _syncDataContextService.UserDepartmentEntitySyncService.Delete(new List<string> { userData.Id }).ConfigureAwait(false);

            // Same delete-then-insert as on create, so departments removed from DepartmentIds do
            // not remain stored. The two awaits run in sequence, so the delete always finishes
            // before the insert.
            await _syncDataContextService.UserDepartmentEntitySyncService.InsertOrUpdate(UserDepartmentMapper.ToEntities(userData.DepartmentIds, userData.Id).ToList())
                .ConfigureAwait(false);

            //Se lanza mensaje para indicar que hubo un cambio en la entidad de Usuario
            _internalNotificationHubService.UsersChanged(new[] { await _userCacheService.GetUserView(userData.Id) });

            // If the API succeeds but a local write throws, the exception escapes after the remote
            // change is already made. The local store can then be partly updated, for example the
            // service area deleted but not reinserted.
            return TryResult.Create(true,string.Empty);
        }
    }
}
