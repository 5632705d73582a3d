/*
 * Holds a map location as Lat and Lon doubles plus an integer Zoom and an Address string.
 * ChooseZoom is the only member with a non-default start value (true); the other members start at
 * 0 or null.
 */
namespace welbeTra.Core.Common.Models.ViewModelParameters
{
    public class LocationParameter
    {
        public double Lat
        {
            get;
            set;
        }

        public double Lon
        {
            get;
            set;
        }

        public int Zoom
        {
            get;
            set;
        }

        public bool ChooseZoom
        {
            get;
            set;
        } = true;

        public string Address
        {
            get;
            set;
        }
    }
}
