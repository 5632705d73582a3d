/*
 * JSON shape of a user's personal details, bound to snake_case keys by Newtonsoft attributes.
 * UserProfileMapper copies it field by field into the profile entity.
 */
using System;
using welbeTra.Core.Common.Enums;
using welbeTra.Core.Common.Models.Messages;
using welbeTra.Core.Units.Users.Entities;
using Newtonsoft.Json;
using MvvmCross.Core;
using MvvmCross.Platform;
using MvvmCross.Plugins.Messenger;

namespace welbeTra.Core.Units.Users.Models
{
    public class UserProfile
    {
		[JsonProperty(PropertyName = "name")]
		public string Name;

		[JsonProperty(PropertyName = "last_name")]
		public string LastName;

		[JsonProperty(PropertyName = "paternal_name")]
		public string PaternalName;

		[JsonProperty(PropertyName = "phone")]
		public string Phone;

		[JsonProperty(PropertyName = "email")]
		public string Email;

		/// <summary>
		/// Not nullable, so a missing gender key leaves the enum's default value.
		/// </summary>
		[JsonProperty(PropertyName = "gender")]
		public Gender Gender;

		/// <summary>
		/// Whatever DateTimeKind this has after JSON parsing decides whether UserProfileMapper
		/// converts it to local time.
		/// </summary>
		[JsonProperty(PropertyName = "birthday")]
		public DateTime? Birthday;

		[JsonProperty(PropertyName = "comment")]
		public string Comment;
    }
}
