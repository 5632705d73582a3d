/*
 * Query row with a user's name parts, an optional service zone centre and distance, and an
 * optional category, all nullable. ToString passes last name, name and paternal name, in that
 * order, to FullNameHelper.
 */
using welbeTra.Core.Helpers;
using welbeTra.Core.Units.Users.Enums;

namespace welbeTra.Core.Units.Users.DbViews
{
    public class UserScheduleVeiw
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string PaternalName { get; set; }

        public string LastName { get; set; }

        public double? ServiceZoneLat { get; set; }

        public double? ServiceZoneLon { get; set; }

        public int? ServiceZoneDistance { get; set; }

        public NurceCategory? NurceCategory { get; set; }

        public override string ToString() => FullNameHelper.GetFullName(this.LastName, this.Name, this.PaternalName);
    }
}
