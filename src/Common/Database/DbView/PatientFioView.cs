using System;
using welbeTra.Core.Common.Enums;

namespace welbeTra.Core.Common.Database.DbView
{
	/// <summary>
	/// Light read model of a patient for autocomplete. ToString is the text the box shows, so the
	/// editor compares it with what is typed.
	/// </summary>
	public class PatientFioView
	{
		public string Id { get; set; }

		public string LastName { get; set; }

		public string Name { get; set; }

		public string PaternalName { get; set; }

		public DateTime? Birthday { get; set; }

		public Gender Gender { get; set; }

		public string Email { get; set; }

		public override string ToString() => $"{LastName} {Name} {PaternalName}".Trim();
	}
}
