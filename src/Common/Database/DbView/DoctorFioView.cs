namespace welbeTra.Core.Common.Database.DbView
{
	/// <summary>
	/// Light read model of a doctor for the order's autocomplete: full name and city.
	/// </summary>
	public class DoctorFioView
	{
		public string Id { get; set; }

		public string LastName { get; set; }

		public string Name { get; set; }

		public string PaternalName { get; set; }

		public string CityName { get; set; }

		public override string ToString() => $"{LastName} {Name} {PaternalName}".Trim();
	}
}
