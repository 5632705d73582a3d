/*
 * Turns plain department id strings into user-department link entities for one user. Each id
 * becomes its own entity, and null ids or a null userId produce nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using welbeTra.Core.Units.Users.Entities;
using welbeTra.Core.Units.Users.Models;

namespace welbeTra.Core.Units.Users.Mappers
{
	public static class UserDepartmentMapper
	{
		public static UserDepartmentEntity ToEntity(this string departmentId, string userId)
		{
			if (departmentId == null || userId == null) return null;
			return new UserDepartmentEntity()
			{
				Id = Guid.NewGuid().ToString(),
				UserId = userId,
				DepartmentId = departmentId
			};
		}

		public static List<UserDepartmentEntity> ToEntities(this IEnumerable<string> departmentIds, string userId)
		{
			var addresses = new List<UserDepartmentEntity>();
			if (departmentIds == null || !departmentIds.Any()) return addresses;
			addresses.AddRange(
				 departmentIds.Select(x => x.ToEntity(userId))
				  .Where(x => x != null)
			 );

			return addresses;
		}
	}
}
