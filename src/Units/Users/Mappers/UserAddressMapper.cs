/*
 * Turns address models into storage entities tied to a user id. The list method maps each item and
 * discards the nulls that come from null items or a null userId.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using welbeTra.Core.Units.Users.Entities;
using welbeTra.Core.Units.Users.Models;

namespace welbeTra.Core.Units.Users.Mappers
{
	public static class UserAddressMapper
	{
		public static UserAddressEntity ToEntity(this UserAddress userAddress, string userId)
		{
			if (userAddress == null || userId == null) return null;
			return new UserAddressEntity()
			{
				Id = string.IsNullOrEmpty(userAddress.Id) ? Guid.NewGuid().ToString() : userAddress.Id,
				UserId = userId,
				Lat  = userAddress.Lat,
				Lon = userAddress.Lon,
				Description = userAddress.Description
			};
		}

		public static List<UserAddressEntity> ToEntities(this IEnumerable<UserAddress> userAddresses, string userId)
		{
			var addresses = new List<UserAddressEntity>();
			if (userAddresses == null || !userAddresses.Any()) return addresses;
			addresses.AddRange(
				 userAddresses.Select(x => x.ToEntity(userId))
				  .Where(x => x != null)
			 );

			return addresses;
		}
	} 
}
