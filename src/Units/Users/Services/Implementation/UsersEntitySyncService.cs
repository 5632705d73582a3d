/*
 * Keeps stored user records in step with incoming lists: Delete removes rows by id, and the two
 * upsert methods load the rows that already exist, copy fields from the matching inputs onto them,
 * save them, then insert the inputs that had no row. All three public methods wait on one shared
 * semaphore, so on a given instance only one of them touches the repository at a time. The upserts
 * change the caller's list and return the updated stored rows followed by the inserted inputs.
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
    internal class UsersEntitySyncService : IUsersEntitySyncService
    {
        private readonly IDataContextService _context;

        /// <summary>
        /// Initial count 1 makes this a mutual-exclusion lock; each method releases it in finally,
        /// so an exception does not leave it held.
        /// </summary>
        private readonly SemaphoreSlim _blocker = new SemaphoreSlim(1);

        public UsersEntitySyncService(IDataContextService context)
        {
            _context = context;
        }

        public async Task Delete(List<string> userIds)
        {
            await _blocker.WaitAsync();
            try
            {
                // A null or empty list skips the repository call entirely.
                if (userIds != null && userIds.Any())
                {
                    await _context.UsersRepository.DeleteAsync(x => userIds.Contains(x.Id));
                }
            }
            finally
            {
                _blocker.Release();
            }
        }

        public async Task<List<UserEntity>> InsertOrUpdate(List<UserEntity> userEntities)
        {
            await _blocker.WaitAsync();
            try
            {
                var entities = new List<UserEntity>();

                if (userEntities != null && userEntities.Any())
                {
                    // Ids are passed through Batch(999), one GetAll query runs per group, and
                    // Task.WhenAll joins the results into one flat list of stored rows.
                    entities = (await Task.WhenAll(userEntities.Select(x => x.Id).Batch(999).Select(x =>
                        _context.UsersRepository.GetAll(y => x.Contains(y.Id))))).SelectMany(d => d).ToList();
                    if (entities.Any())
                    {
                        foreach (var entity in entities)
                        {
                            // If the input holds duplicate ids, only the first match is copied; a
                            // stored row with no matching input is left as it was.
                            Update(entity, userEntities.FirstOrDefault(x => x.Id == entity.Id));
                        }
                        await _context.UsersRepository.UpdateAll(entities);

                        // Removes every input whose id was found, duplicates included, so only new
                        // records remain for insertion. Example: inputs A, B, C with only B stored
                        // leaves A, C here and the method returns B (stored), A, C.
                        userEntities.RemoveAll(x => entities.Any(y => y.Id == x.Id));
                    }

                    await _context.UsersRepository.InsertAllAsync(userEntities)
                        .ConfigureAwait(false);
                    entities.AddRange(userEntities);
                }

                return entities;
            }
            finally
            {
                _blocker.Release();
            }
        }

        /// <summary>
        /// Same upsert as InsertOrUpdate, except existing rows keep their LastUpdated and new rows
        /// are inserted with it set to 0.
        /// </summary>
        public async Task<List<UserEntity>> InsertOrUpdateWithoutTime(List<UserEntity> userEntities)
        {
            await _blocker.WaitAsync();
            try
            {
                var entities = new List<UserEntity>();

                if (userEntities != null && userEntities.Any())
                {
                    entities = (await Task.WhenAll(userEntities.Select(x => x.Id).Batch(999).Select(x =>
                        _context.UsersRepository.GetAll(y => x.Contains(y.Id))))).SelectMany(d => d).ToList();
                    if (entities.Any())
                    {
                        foreach (var entity in entities)
                        {
                            UpdateWithoutTime(entity, userEntities.FirstOrDefault(x => x.Id == entity.Id));
                        }
                        await _context.UsersRepository.UpdateAll(entities);

                        userEntities.RemoveAll(x => entities.Any(y => y.Id == x.Id));
                    }

                    // Runs after the existing ids are removed, so only the records about to be
                    // inserted get LastUpdated zeroed.
                    ResetUpdatedTime(userEntities);
                    await _context.UsersRepository.InsertAllAsync(userEntities)
                        .ConfigureAwait(false);
                    entities.AddRange(userEntities);
                }

                return entities;
            }
            finally
            {
                _blocker.Release();
            }
        }

        private void ResetUpdatedTime(List<UserEntity> entities)
        {
            foreach(var entity in entities)
            {
                entity.LastUpdated = 0;
            }
        }

        /// <summary>
        /// Copies the same fields as Update except LastUpdated; a null value leaves the entity
        /// unchanged.
        /// </summary>
        private void UpdateWithoutTime(UserEntity entity, UserEntity value)
        {
            if (value == null)
                return;

            entity.Role = value.Role;
            entity.LastLogin = value.LastLogin;
            entity.Login = value.Login;
            entity.IsActive = value.IsActive;
            entity.CompanyId = value.CompanyId;
            entity.ResponsibleCityId = value.ResponsibleCityId;
            entity.NurceCategory = value.NurceCategory;
        }

        private void Update(UserEntity entity, UserEntity value)
        {
            if (value == null)
                return;

            // Unlike UpdateWithoutTime, the stored timestamp is replaced by the incoming one.
            entity.LastUpdated = value.LastUpdated;
            entity.Role = value.Role;
            entity.IsActive = value.IsActive;
            entity.LastLogin = value.LastLogin;
            entity.Login = value.Login;
            entity.CompanyId = value.CompanyId;
            entity.ResponsibleCityId = value.ResponsibleCityId;
            entity.NurceCategory = value.NurceCategory;
        }
    }
}
