/*
 * Carries a map point as Lon and Lat values plus an integer Zoom, with no logic.
 */
using MvvmCross.Core.ViewModels;

namespace welbeTra.Core.Common.Models
{
    public class Location
    {
        public double Lon { get; set; }
        public double Lat { get; set; }
        public int Zoom { get; set; }
    }

}
