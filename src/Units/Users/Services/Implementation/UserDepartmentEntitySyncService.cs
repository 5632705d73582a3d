/*
 * Keeps user-to-department rows in step with incoming data, either deleting rows for given user
 * ids or updating existing rows and inserting the rest. A one-permit semaphore serializes both
 * operations on an instance. The upsert queries existing rows in batches, copies department ids
 * onto them, saves them, then inserts whatever the caller passed that matched no existing user.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using welbeTra.Core.Common.Database.Abstractions;
using welbeTra.Core.Common.Database.Extensions;
using welbeTra.Core.Units.Users.Entities;
using welbeTra.Core.Units.Users.Services.Abstractions;

namespace welbeTra.Core.Units.Users.Services.Implementation
{
	internal class UserDepartmentEntitySyncService : IUserDepartmentEntitySyncService
	{
		private readonly IDataContextService _context;
		/// <summary>
		/// Initial count of one admits one call at a time; each method releases it in finally.
		/// </summary>
		private readonly SemaphoreSlim _blocker = new SemaphoreSlim(1);

		public UserDepartmentEntitySyncService(IDataContextService context)
		{
			_context = context;
		}
		public async Task Delete(List<string> userIds) {
			await _blocker.WaitAsync();
			try {
				if(userIds != null && userIds.Any()) {
					await _context.UserDepartmentsRepository.DeleteAsync(x => userIds.Contains(x.UserId));
				}
			} finally {
				_blocker.Release();
			}
		}

		public async Task<List<UserDepartmentEntity>> InsertOrUpdate(List<UserDepartmentEntity> userDepartmentEntities)
		{
			await _blocker.WaitAsync();

			try {
				var entities = new List<UserDepartmentEntity>();

				if (userDepartmentEntities != null && userDepartmentEntities.Any()) {
					// Each batch of user ids becomes its own GetAll query, run concurrently
					// through Task.WhenAll.
					var filteres = await Task.WhenAll(userDepartmentEntities
					.Select(x => x.UserId).Batch(999)
					.Select(x => _context.UserDepartmentsRepository.GetAll(y => x.Contains(y.UserId))));

					entities = filteres.SelectMany(d => d).ToList();

					if (entities.Any()) {
						foreach (var entity in entities)
							Update(entity, userDepartmentEntities.FirstOrDefault(x => x.UserId == entity.UserId));

						await _context.UserDepartmentsRepository.UpdateAll(entities);

						// Removes matched items from the caller's own list, so only new users are
						// inserted.
						userDepartmentEntities.RemoveAll(x => entities.Any(y => y.UserId == x.UserId));
					}

					await _context.UserDepartmentsRepository.InsertAllAsync(userDepartmentEntities).ConfigureAwait(false) ;
					// Updated rows come first in the result, followed by inserted ones.
					entities.AddRange(userDepartmentEntities);

					return entities;
				}

				return entities;
			} finally {
				_blocker.Release();
			}
		}
	

		private void Update(UserDepartmentEntity entity, UserDepartmentEntity value)
		{
			if (value == null) return;
			entity.DepartmentId = value.DepartmentId;
		}
	}
}
