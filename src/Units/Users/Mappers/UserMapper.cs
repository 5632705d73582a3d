/*
 * Copies a user's scalar fields into a UserEntity. The nested parts have their own mappers in this
 * folder, and those take the user id separately.
 */
using System.Collections.Generic;
using System.Linq;
using welbeTra.Core.Units.Users.Entities;
using welbeTra.Core.Units.Users.Models;

namespace welbeTra.Core.Units.Users.Mappers
{
	public static class UserMapper
	{
		public static UserEntity ToEntity(this User user)
		{
			if (user == null) return null;
			// Only the scalar fields are copied. Password, ServiceZone, Addresses, Profile and
			// DepartmentIds are left out of the entity, so callers must map them on their own.
			return new UserEntity()
			{
				Id = user.Id,
				IsActive = user.IsActive,
				LastLogin = user.LastLogin,
				Login = user.Login,
				Role = user.Role,
				NurceCategory =  user.NurceCategory,
				CompanyId = user.CompanyId,
				LastUpdated = user.LastUpdated,
				ResponsibleCityId = user.ResponsibleCityId
			};
		}

		public static List<UserEntity> ToEntities(this IEnumerable<User> users)
		{
			var entities = new List<UserEntity>();
			if (users == null || !users.Any()) return entities;
			entities.AddRange(
				 users.Select(x => x.ToEntity())
				  .Where(x => x != null)
			 );

			return entities;
		}
	}
}
