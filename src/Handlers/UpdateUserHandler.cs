/*
 * Handles a socket message carrying a user: it deserializes the user and writes it into the local
 * sync store. The user row is upserted first. The service zone, addresses and departments are each
 * cleared by user id and then rewritten. The profile is only upserted when present. Every call is
 * awaited in turn, so the writes run strictly one after another.
 */
using welbeTra.Core.Common.Network.Rest.Models.Server;
using welbeTra.Core.Units.Users.API.Abstractions;
using welbeTra.Core.Units.Users.Mappers;
using welbeTra.Core.Units.WorkSchedules.API.Abstractions;
using Newtonsoft.Json.Linq;
using System;
using System.Threading.Tasks;
using MvvmCross.Platform.Logging;
using MvvmCross.Platform;
using MvvmCross.Core.ViewModels;
using welbeTra.Core.Common.Database.Abstractions;
using welbeTra.Core.Units.Users.Entities;
using welbeTra.Core.Units.Users.Models;
using System.Collections.Generic;

namespace welbeTra.Core.Handlers
{
    internal class UpdateUserHandler : BaseSocketHandler
    {
        public override async Task HandleMessageAsync(ServerResponseData messageData)
        {
            // Data is cast to JToken, so the payload must already be parsed JSON; ToObject maps
            // its properties onto User.
            User user = ((JToken)messageData.Data).ToObject<User>();

            // A missing user, or one without an Id, leaves the store untouched, since every write
            // below is keyed by that Id.
            if (user?.Id != null)
            {
                var syncDataContextService = Mvx.Resolve<ISyncDataContextService>();

                await syncDataContextService.UsersEntitySyncService.InsertOrUpdateWithoutTime(new List<UserEntity>() { UserMapper.ToEntity(user) }).ConfigureAwait(false);
                // Clearing before the conditional insert means a user sent without a service zone
                // ends up with none stored.
                await syncDataContextService.ServiceZoneEntitySyncService.Delete(new List<string>() { user.Id }).ConfigureAwait(false);
                if (user.ServiceZone != null)
                    await syncDataContextService.ServiceZoneEntitySyncService.InsertOrUpdate(new List<ServiceZoneEntity>() { ServiceZoneMapper.ToEntity(user.ServiceZone, user.Id) }).ConfigureAwait(false);

                // Unlike the other child records, the profile is not deleted first, so a null
                // profile keeps whatever profile is already stored.
                if (user.Profile != null)
                {
                    await syncDataContextService.UserProfilesEntitySyncService.InsertOrUpdate(new List<UserProfileEntity>() { UserProfileMapper.ToEntity(user.Profile, user.Id) }).ConfigureAwait(false);
                }

                // Delete then insert replaces the whole address set rather than merging it with
                // old rows.
                await syncDataContextService.UserAddressEntitySyncService.Delete(new List<string>() { user.Id }).ConfigureAwait(false);
                await syncDataContextService.UserAddressEntitySyncService.InsertOrUpdate(UserAddressMapper.ToEntities(user.Addresses, user.Id)).ConfigureAwait(false);

                await syncDataContextService.UserDepartmentEntitySyncService.Delete(new List<string>() { user.Id }).ConfigureAwait(false);
                await syncDataContextService.UserDepartmentEntitySyncService.InsertOrUpdate(UserDepartmentMapper.ToEntities(user.DepartmentIds, user.Id)).ConfigureAwait(false);
            }
        }
    }
}
