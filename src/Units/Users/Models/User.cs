/*
 * Carries a user as exchanged in JSON. Newtonsoft attributes bind each public field to a
 * snake_case key, and the service zone, addresses, profile and department ids arrive in the same
 * object. UserMapper copies only the scalar fields to UserEntity. The nested parts are mapped
 * separately with the user's id by the other mappers.
 */
using welbeTra.Core.Common.Models.Messages;
using welbeTra.Core.Resources;
using welbeTra.Core.Units.Users.Entities;
using Newtonsoft.Json;
using welbeTra.Core.Units.Companies.Entities;
using System.Collections.Generic;
using MvvmCross.Platform;
using MvvmCross.Core.ViewModels;
using welbeTra.Core.PlatformAbstractions;
using welbeTra.Core.Common.Extensions;
using welbeTra.Core.Units.Departments.Entities;
using welbeTra.Core.Units.Cities.Models;
using welbeTra.Core.Units.Cities.Collections;
using welbeTra.Core.Units.Users.DbViews;
using welbeTra.Core.Units.Users.Enums;
using welbeTra.Core.Common.Enums;
using System.ComponentModel.DataAnnotations;
using welbeTra.Core.Common.Models.ViewModelParameters;

namespace welbeTra.Core.Units.Users.Models
{
	public class User
	{
		[JsonProperty(PropertyName = "id")]
		public string Id;

		[JsonProperty(PropertyName = "login")]
		public string Login;

		/// <summary>
		/// Takes part in JSON reading and writing, but UserMapper does not copy it into the entity.
		/// </summary>
		[JsonProperty(PropertyName = "password")]
		public string Password;

		[JsonProperty(PropertyName = "company_id")]
		public string CompanyId;

		[JsonProperty(PropertyName = "responsible_city_id")]
		public string ResponsibleCityId;

		[JsonProperty(PropertyName = "role")]
		public RoleEnum Role;

		/// <summary>
		/// Nullable, so an absent or null nurse_category leaves it null, and UserMapper passes that
		/// null on to the entity.
		/// </summary>
		[JsonProperty(PropertyName = "nurse_category")]
		public NurceCategory? NurceCategory;

		[JsonProperty(PropertyName = "is_active")]
		public bool IsActive;

		[JsonProperty(PropertyName = "updated")]
		public long LastUpdated;

		[JsonProperty(PropertyName = "last_login")]
		public long LastLogin;

		/// <summary>
		/// Only one zone here. ServiceZoneMapper.ToEntity maps it with the user id.
		/// </summary>
		[JsonProperty(PropertyName = "service_zone")]
		public ServiceZone ServiceZone;

		[JsonProperty(PropertyName = "addresses")]
		public List<UserAddress> Addresses;

		[JsonProperty(PropertyName = "profile")]
		public UserProfile Profile;

		/// <summary>
		/// Bare id strings. UserDepartmentMapper turns each one into a link entity with a newly
		/// generated id.
		/// </summary>
		[JsonProperty(PropertyName = "department_ids")]
		public List<string> DepartmentIds;
	}
}
