/*
 * Address sync contract: delete by a list of address ids, and insert-or-update returning a list of
 * entities.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using welbeTra.Core.Units.Addresses.Entities;

namespace welbeTra.Core.Units.Addresses.Services.Abstractions
{
	public interface IAddressEntitySyncService
	{
		Task Delete(List<string> addressIds);
		Task<List<AddressEntity>> InsertOrUpdate(List<AddressEntity> addressEntities);
	}
}
