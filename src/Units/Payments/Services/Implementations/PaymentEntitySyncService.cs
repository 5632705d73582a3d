/*
 * Synchronizes incoming payment records with the payment repository: ids are deleted in one call,
 * and incoming payments are split into rows that already exist, which are overwritten field by
 * field and saved with UpdateAll, and new ones, which are inserted. All three public methods wait
 * on the same one-slot semaphore, so on a given instance only one of them runs at a time.
 * InsertOrUpdateWithoutTime also sets LastUpdated to 0 on the newly inserted payments.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Threading;
using welbeTra.Core.Common.Database.Extensions;
using welbeTra.Core.Common.Database.Abstractions;
using welbeTra.Core.Units.Payments.Entities;
using welbeTra.Core.Units.Payments.Services.Abstractions;

namespace welbeTra.Core.Units.Payments.Services.Implementations
{
	internal class PaymentEntitySyncService : IPaymentEntitySyncService
	{
		private readonly IDataContextService _context;
		/// <summary>
		/// A single slot makes each public method wait until any other call on this instance has
		/// released it.
		/// </summary>
		private readonly SemaphoreSlim _blocker = new SemaphoreSlim(1);

		public PaymentEntitySyncService(IDataContextService context)
		{
			_context = context;
		}

		public async Task Delete(List<string> ids)
		{
			await _blocker.WaitAsync();

			try
			{
				// The early return sits inside try, so finally still releases the semaphore for
				// null or empty input.
				if (ids == null || !ids.Any())
					return;

				await _context.PaymentRepository.DeleteAsync((x) => ids.Contains(x.Id));
			}
			finally
            {
				_blocker.Release();
            }
		}

		public async Task<List<PaymentEntity>> InsertOrUpdate(List<PaymentEntity> payments)
		{
			await _blocker.WaitAsync();

			try
			{
				var entities = new List<PaymentEntity>();

				if (payments == null || !payments.Any())
					return entities;

				var ids = payments.Select(x => x.Id);
				// Batch splits the ids with a size of 999; each group gets its own GetAll query,
				// and all the queries are awaited together before the results are flattened into
				// one list.
				var values = await Task.WhenAll(LinqExtenstion.Batch(ids, 999).Select(x => _context.PaymentRepository.GetAll((y) => x.Contains(y.Id))));
				entities = values.SelectMany(d => d).ToList();

				if (entities.Any())
				{
					// Duplicate incoming ids resolve to the first match; a stored entity with no
					// incoming match is left unchanged because Update returns on null.
					foreach (var entity in entities)
						Update(entity, payments.FirstOrDefault((x) => x.Id == entity.Id));

					await _context.PaymentRepository.UpdateAll(entities);

					// This mutates the caller's list: with incoming A, B, C and only A stored, A
					// is updated and the list shrinks to B, C.
					payments.RemoveAll((x) => entities.Any((y) => y.Id == x.Id));
				}

				await _context.PaymentRepository.InsertAllAsync(payments).ConfigureAwait(false);
				// The result holds the stored objects that were updated, followed by the newly
				// inserted incoming objects, e.g. A, then B and C.
				entities.AddRange(payments);

				return entities;
			}
			finally
			{
				_blocker.Release();
			}
		}

		public async Task<List<PaymentEntity>> InsertOrUpdateWithoutTime(List<PaymentEntity> payments)
		{
			await _blocker.WaitAsync();

			try
			{
				var entities = new List<PaymentEntity>();

				if (payments == null || !payments.Any())
					return entities;

				var ids = payments.Select(x => x.Id);
				var values = await Task.WhenAll(LinqExtenstion.Batch(ids, 999).Select(x => _context.PaymentRepository.GetAll((y) => x.Contains(y.Id))));
				entities = values.SelectMany(d => d).ToList();

				if (entities.Any())
				{
					foreach (var entity in entities)
						UpdateWithoutTime(entity, payments.FirstOrDefault((x) => x.Id == entity.Id));

					await _context.PaymentRepository.UpdateAll(entities);

					payments.RemoveAll((x) => entities.Any((y) => y.Id == x.Id));
				}

				// Only newly inserted rows get LastUpdated reset to 0; updated rows keep the
				// incoming value copied by UpdateWithoutTime.
				ResetUpdatedTime(payments);
				await _context.PaymentRepository.InsertAllAsync(payments).ConfigureAwait(false);
				entities.AddRange(payments);

				return entities;
			}
			finally
			{
				_blocker.Release();
			}
		}

		private void ResetUpdatedTime(List<PaymentEntity> entities)
		{
			foreach (var entity in entities)
				entity.LastUpdated = 0;
		}

		private void Update(PaymentEntity entity, PaymentEntity value)
		{
			if (value == null)
				return;

			entity.Id = value.Id;
			entity.DepartmentId = value.DepartmentId;
			entity.Amount = value.Amount;
			entity.ArticleId = value.ArticleId;
			entity.CashboxId = value.CashboxId;
			entity.Comment = value.Comment;
			entity.Type = value.Type;
			entity.UserId = value.UserId;
			entity.DebitCredit = value.DebitCredit;
			entity.LastUpdated = value.LastUpdated;
			entity.CreationDate = value.CreationDate;
		}

		private void UpdateWithoutTime(PaymentEntity entity, PaymentEntity value)
		{
			if (value == null)
				return;

			entity.Id = value.Id;
			entity.DepartmentId = value.DepartmentId;
			entity.Amount = value.Amount;
			entity.ArticleId = value.ArticleId;
			entity.CashboxId = value.CashboxId;
			entity.Comment = value.Comment;
			entity.Type = value.Type;
			entity.UserId = value.UserId;
			entity.DebitCredit = value.DebitCredit;
			entity.LastUpdated = value.LastUpdated;
			entity.CreationDate = value.CreationDate;
		}
	}
}
