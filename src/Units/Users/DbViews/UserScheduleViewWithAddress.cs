/*
 * Adds address coordinates and a color string to the schedule row, copying every base field from
 * an existing row. Address fields and UserColor are not copied and must be set afterwards.
 */
namespace welbeTra.Core.Units.Users.DbViews
{
    public class UserScheduleViewWithAddress : UserScheduleVeiw
    {
        public UserScheduleViewWithAddress(UserScheduleVeiw userScheduleVeiw)
        {
            // A null source leaves every field at its default and does not throw.
            if (userScheduleVeiw == null) return;

            Id = userScheduleVeiw.Id;
            Name = userScheduleVeiw.Name;
            PaternalName = userScheduleVeiw.PaternalName;
            LastName = userScheduleVeiw.LastName;
            ServiceZoneLat = userScheduleVeiw.ServiceZoneLat;
            ServiceZoneLon = userScheduleVeiw.ServiceZoneLon;
            ServiceZoneDistance = userScheduleVeiw.ServiceZoneDistance;
            NurceCategory = userScheduleVeiw.NurceCategory;
        }
        
        public double? AddressLat { get; set; }

        public double? AddressLon { get; set; }

        public string UserColor { get; set; }
    }
}
