/*
 * Keeps doctor records in the repository in step with the lists passed in, either by deleting them
 * by id or by upserting them. An upsert loads the stored rows whose ids appear in the input,
 * copies the input's fields onto them and saves them, then inserts the rest. A single semaphore
 * makes every public call on one instance run one at a time, so a delete and an upsert cannot
 * interleave. The two upsert methods differ only in LastUpdated: one copies it from the input, the
 * other keeps the stored value and sets it to zero on inserted rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using welbeTra.Core.Common.Database.Abstractions;
using welbeTra.Core.Common.Database.Extensions;
using welbeTra.Core.Units.Doctors.Entities;
using welbeTra.Core.Units.Doctors.Services.Abstractions;

namespace welbeTra.Core.Units.Doctors.Services.Implementation
{
	internal class DoctorsEntitySyncService : IDoctorsEntitySyncService
	{
		private readonly IDataContextService _context;
		/// <summary>
		/// An initial count of 1 makes this a one-caller lock; each public method releases it in
		/// finally, so a throwing repository call does not leave later callers blocked.
		/// </summary>
		private readonly SemaphoreSlim _blocker = new SemaphoreSlim(1);

		public DoctorsEntitySyncService(IDataContextService context)
		{
			_context = context;
		}

		public async Task Delete(List<string> doctorIds)
		{
			await _blocker.WaitAsync();
			try
			{
				// Null or empty input makes no repository call at all.
				if (doctorIds != null && doctorIds.Any())
				{
					await _context.DoctorsRepository.DeleteAsync(x => doctorIds.Contains(x.Id));
				}
			}
			finally
			{
				_blocker.Release(); 
			}
		}

		public async Task<List<DoctorEntity>> InsertOrUpdate(List<DoctorEntity> doctorEntities)
		{
			await _blocker.WaitAsync();
			try
			{
				var entities = new List<DoctorEntity>();
				if (doctorEntities != null && doctorEntities.Any())
				{
					var doctorIds = doctorEntities.Select(x => x.Id);

					// Ids are queried in the groups produced by Batch(999), all group queries run
					// concurrently, and their results are flattened into one list of stored
					// entities.
					var requestResults = await Task.WhenAll(
						doctorIds
							.Batch(999)
							.Select(x => _context.DoctorsRepository.GetAll(y => x.Contains(y.Id)))
					);

					entities = requestResults.SelectMany(d => d).ToList();

					if (entities.Any())
					{
						foreach (var entity in entities)
						{
							// If the input repeats an id, only the first occurrence is copied onto
							// the stored entity.
							Update(entity, doctorEntities.FirstOrDefault(x => x.Id == entity.Id));
						}

						await _context.DoctorsRepository.UpdateAll(entities);
						// This removes the updated rows from the caller's own list, so afterwards
						// it holds only the rows to insert. Example: input A, B, C with only A
						// stored; A is updated, B and C are inserted, and A, B, C are returned.
						doctorEntities.RemoveAll(x => entities.Any(y => y.Id == x.Id));
					}

					await _context.DoctorsRepository.InsertAllAsync(doctorEntities).ConfigureAwait(false);
					entities.AddRange(doctorEntities);
				}

				return entities;
			}
			finally
			{
				_blocker.Release(); 
			}
		}

		public async Task<List<DoctorEntity>> InsertOrUpdateWithoutTime(List<DoctorEntity> doctorEntities)
		{
			await _blocker.WaitAsync();
			try
			{
				var entities = new List<DoctorEntity>();
				if (doctorEntities != null && doctorEntities.Any())
				{
					var doctorIds = doctorEntities.Select(x => x.Id);

					var requestResults = await Task.WhenAll(
						doctorIds
							.Batch(999)
							.Select(x => _context.DoctorsRepository.GetAll(y => x.Contains(y.Id)))
					);

					entities = requestResults.SelectMany(d => d).ToList();

					if (entities.Any())
					{
						foreach (var entity in entities)
						{
							UpdateWithoutTime(entity, doctorEntities.FirstOrDefault(x => x.Id == entity.Id));
						}

						await _context.DoctorsRepository.UpdateAll(entities);
						doctorEntities.RemoveAll(x => entities.Any(y => y.Id == x.Id));
					}

					// Inserted rows start with LastUpdated set to 0, while updated rows keep their
					// stored value because UpdateWithoutTime never assigns it.
					ResetUpdatedTime(doctorEntities);

					await _context.DoctorsRepository.InsertAllAsync(doctorEntities).ConfigureAwait(false);
					entities.AddRange(doctorEntities);
				}

				return entities;
			}
			finally
			{
				_blocker.Release(); 
			}
		}

		private void ResetUpdatedTime(List<DoctorEntity> entities)
		{
			foreach (var entity in entities)
			{
				entity.LastUpdated = 0;
			}
		}

		private void UpdateWithoutTime(DoctorEntity entity, DoctorEntity value)
		{
			// With no matching input, the stored entity is left as loaded but is still saved by
			// UpdateAll.
			if (value == null)
				return;

			entity.Name = value.Name;
			entity.LastName = value.LastName;
			entity.PaternalName = value.PaternalName;
			entity.Phone = value.Phone;
			entity.Email = value.Email;
			entity.Gender = value.Gender;
			entity.Birthday = value.Birthday;
			entity.Comment = value.Comment;
			entity.CityId = value.CityId;
			entity.IsActive = value.IsActive;
		}

		private void Update(DoctorEntity entity, DoctorEntity value)
		{
			if (value == null)
				return;

			entity.Name = value.Name;
			entity.LastName = value.LastName;
			entity.PaternalName = value.PaternalName;
			entity.Phone = value.Phone;
			entity.Email = value.Email;
			entity.Gender = value.Gender;
			entity.Birthday = value.Birthday;
			entity.Comment = value.Comment;
			entity.LastUpdated = value.LastUpdated;
			entity.CityId = value.CityId;
			entity.IsActive = value.IsActive;
		}
	}
}
