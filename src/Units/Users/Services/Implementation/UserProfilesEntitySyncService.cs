/*
 * Keeps stored user profiles in step with incoming lists by matching on UserId: stored matches are
 * overwritten in place and saved, the rest are inserted, and Delete removes rows by UserId. All
 * three public methods share one SemaphoreSlim of count one, so on one instance only one of them
 * runs at a time while the others wait asynchronously. Both upsert methods follow the same read,
 * update, insert order and differ only in which copier they call.
 */
using welbeTra.Core.Common.Database.Abstractions;
using welbeTra.Core.Common.Database.Extensions;
using welbeTra.Core.Units.Users.Entities;
using welbeTra.Core.Units.Users.Services.Abstractions;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace welbeTra.Core.Units.Users.Services.Implementation
{
    internal class UserProfilesEntitySyncService : IUserProfilesEntitySyncService
    {
        private readonly IDataContextService _context;
        /// <summary>
        /// A count of one makes this a lock shared by all three public methods, each releasing it
        /// in finally so a repository exception does not block later callers.
        /// </summary>
        private readonly SemaphoreSlim _blocker = new SemaphoreSlim(1);

        public UserProfilesEntitySyncService(IDataContextService context)
        {
            _context = context;
        }

        public async Task Delete(List<string> userIds)
        {
            await _blocker.WaitAsync();
            try
            {
                // A null or empty list returns without touching the repository.
                if (userIds != null && userIds.Any())
                {
                    await _context.UserProfilesRepository.DeleteAsync(x => userIds.Contains(x.UserId));
                }
            }
            finally
            {
                _blocker.Release();
            }
        }

        public async Task<List<UserProfileEntity>> InsertOrUpdate(List<UserProfileEntity> userProfileEntities)
        {
            await _blocker.WaitAsync();
            try
            {
                var entities = new List<UserProfileEntity>();
                if (userProfileEntities != null && userProfileEntities.Any())
                {
                    // This lazy query is enumerated during the WhenAll call below, before
                    // RemoveAll changes the caller's list.
                    var userIds = userProfileEntities.Select(x => x.UserId);
                    // The ids go through Batch(999), each resulting group gets its own GetAll
                    // lookup, and Task.WhenAll starts them together, yielding one result array per
                    // group.
                    var batchResult = await Task.WhenAll(userIds.Batch(999).Select(x => _context.UserProfilesRepository.GetAll(y => x.Contains(y.UserId))));
                    entities = batchResult.SelectMany(d => d).ToList();
                    if (entities.Any())
                    {
                        foreach (var entity in entities)
                        {
                            // Each stored row takes values from the first incoming profile with
                            // the same UserId.
                            Update(entity, userProfileEntities.FirstOrDefault(x => x.UserId == entity.UserId));
                        }
                        await _context.UserProfilesRepository.UpdateAll(entities);
                        // This mutates the caller's list, dropping every profile whose UserId was
                        // found, duplicates included. Example: input A, B, C with only A stored
                        // updates A, inserts B and C, returns stored A then B and C, and leaves
                        // the caller's list holding B and C.
                        userProfileEntities.RemoveAll(x => entities.Any(y => y.UserId == x.UserId));
                    }
                    // This runs even when RemoveAll emptied the list.
                    await _context.UserProfilesRepository.InsertAllAsync(userProfileEntities).ConfigureAwait(false);
                    entities.AddRange(userProfileEntities);
                }
                return entities;
            }
            finally
            {
                _blocker.Release();
            }
        }

        public async Task<List<UserProfileEntity>> InsertOrUpdateWithoutTime(List<UserProfileEntity> userProfileEntities)
        {
            await _blocker.WaitAsync();
            try
            {
                var entities = new List<UserProfileEntity>();
                if (userProfileEntities != null && userProfileEntities.Any())
                {
                    var userIds = userProfileEntities.Select(x => x.UserId);
                    var batchResult = await Task.WhenAll(userIds.Batch(999).Select(x => _context.UserProfilesRepository.GetAll(y => x.Contains(y.UserId))));
                    entities = batchResult.SelectMany(d => d).ToList();
                    if (entities.Any())
                    {
                        foreach (var entity in entities)
                        {
                            // Matching is the same as in InsertOrUpdate, but copying goes through
                            // UpdateWithoutTime.
                            UpdateWithoutTime(entity, userProfileEntities.FirstOrDefault(x => x.UserId == entity.UserId));
                        }
                        await _context.UserProfilesRepository.UpdateAll(entities);
                        userProfileEntities.RemoveAll(x => entities.Any(y => y.UserId == x.UserId));
                    }
                    await _context.UserProfilesRepository.InsertAllAsync(userProfileEntities).ConfigureAwait(false);
                    entities.AddRange(userProfileEntities);
                }
                return entities;
            }
            finally
            {
                _blocker.Release();
            }
        }

        /// <summary>
        /// Copies comment, name parts, birthday, phone, email and gender onto the stored entity,
        /// leaving fields not listed here, such as UserId, unchanged.
        /// </summary>
        private void UpdateWithoutTime(UserProfileEntity entity, UserProfileEntity value)
        {
            if (value == null) return;
            entity.Comment = value.Comment;
            entity.Name = value.Name;
            entity.PaternalName = value.PaternalName;
            entity.LastName = value.LastName;
            entity.Birthday = value.Birthday;
            entity.Phone = value.Phone;
            entity.Email = value.Email;
            entity.Gender = value.Gender;
        }

        /// <summary>
        /// Copies the same fields as UpdateWithoutTime, and a null value leaves the entity
        /// untouched.
        /// </summary>
        private void Update(UserProfileEntity entity, UserProfileEntity value)
        {
            if (value == null) return;
            entity.Comment = value.Comment;
            entity.Name = value.Name;
            entity.PaternalName = value.PaternalName;
            entity.LastName = value.LastName;
            entity.Birthday = value.Birthday;
            entity.Phone = value.Phone;
            entity.Email = value.Email;
            entity.Gender = value.Gender;
        }
    }
}
