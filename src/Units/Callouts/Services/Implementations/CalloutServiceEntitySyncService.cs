/*
 * Keeps stored callout service records in sync with incoming data by deleting them by callout id
 * or upserting them by id. Both public methods share one semaphore, so calls on the same instance
 * run one at a time. InsertOrUpdate loads the rows that already exist, copies CalloutId and
 * ServiceId onto them, saves them, and then inserts the rest of the input.
 */
namespace welbeTra.Core.Units.Callouts.Services.Implementations
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Threading;
	using System.Threading.Tasks;

	using Common.Database.Abstractions;
	using Common.Database.Extensions;

	using Entities;

	using Abstractions;

    internal class CalloutServiceEntitySyncService : ICalloutServiceEntitySyncService
	{
		private readonly IDataContextService _dataContext;
		/// <summary>
		/// A single permit; each method releases it in finally, so a throwing repository call does
		/// not leave it held.
		/// </summary>
		private readonly SemaphoreSlim _blocker = new SemaphoreSlim(1);

		public CalloutServiceEntitySyncService(IDataContextService dataContext)
		{
			this._dataContext = dataContext;
		}

		public async Task Delete(List<string> calloutIds)
		{
			await this._blocker.WaitAsync();
			try
			{
				// A null or empty list is a no-op, and no delete is issued.
				if (calloutIds != null && calloutIds.Any())
				{
					await this._dataContext.CalloutServiceRepository.DeleteAsync(x => calloutIds.Contains(x.CalloutId));
				}
			}
			finally{
				this._blocker.Release();
			}
		}

		public async Task<List<CalloutServiceEntity>> InsertOrUpdate(List<CalloutServiceEntity> calloutServiceEntities)
		{
			await this._blocker.WaitAsync();
			try
			{
				var entities = new List<CalloutServiceEntity>(); 
				if (calloutServiceEntities != null && calloutServiceEntities.Any())
				{
					// Ids are looked up in chunks of at most 999, as the other sync services do.
					var ids = calloutServiceEntities.Select(x => x.Id).Distinct();
					var results = await Task.WhenAll(ids.Batch(999).Select(x => this._dataContext.CalloutServiceRepository.GetAll(y => x.Contains(y.Id)))).ConfigureAwait(false);
					entities = results.SelectMany(x => x).ToList();

					if (entities.Any())
					{
						foreach (var entity in entities)
						{
							// If the input repeats an id, only the first matching item's values
							// are copied.
							this.Update(entity, calloutServiceEntities.FirstOrDefault(x => x.Id == entity.Id));
						}
						await this._dataContext.CalloutServiceRepository.UpdateAll(entities);

						// This changes the caller's list so it holds only new rows, which are then
						// inserted; the result lists updated rows first, then inserted ones.
						calloutServiceEntities.RemoveAll(x => entities.Any(y => y.Id == x.Id));
					}

					await this._dataContext.CalloutServiceRepository.InsertAllAsync(calloutServiceEntities).ConfigureAwait(false);
					entities.AddRange(calloutServiceEntities);
				}
				return entities;
			}
			finally
			{
				this._blocker.Release();
			}
		}

		private void Update(CalloutServiceEntity entity, CalloutServiceEntity value)
		{
			if (value == null) return;

			entity.CalloutId = value.CalloutId;
			entity.ServiceId = value.ServiceId;
		}
    }
}
