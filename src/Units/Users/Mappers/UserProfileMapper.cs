/*
 * Turns a user's profile model into a storage entity keyed by the user id. Birthday gets a
 * time-zone adjustment depending on its DateTimeKind, and the list method drops null results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using welbeTra.Core.Units.Users.Entities;
using welbeTra.Core.Units.Users.Models;

namespace welbeTra.Core.Units.Users.Mappers
{
	public static class UserProfileMapper
	{
		public static UserProfileEntity ToEntity(this UserProfile userProfile, string userId)
		{
			if (userProfile == null || userId == null) return null;
			return new UserProfileEntity()
			{
				UserId = userId,
				Comment = userProfile.Comment,
				Name = userProfile.Name,
				PaternalName = userProfile.PaternalName,
				LastName = userProfile.LastName,
				Birthday = userProfile.Birthday?.Kind == DateTimeKind.Unspecified ? userProfile.Birthday : userProfile.Birthday?.ToLocalTime(),
				Phone = userProfile.Phone,
				Email = userProfile.Email,
				Gender = userProfile.Gender
			};
		}

		public static List<UserProfileEntity> ToEntities(this IEnumerable<UserProfile> userProfiles, string userId)
		{
			var addresses = new List<UserProfileEntity>();
			if (userProfiles == null || !userProfiles.Any()) return addresses;
			addresses.AddRange(
				 userProfiles.Select(x => x.ToEntity(userId))
				  .Where(x => x != null)
			 );

			return addresses;
		}
	}

}
