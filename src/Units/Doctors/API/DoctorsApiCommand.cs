/*
 * Defines the fixed set of doctor API commands as typesafe enum instances, each pairing a numeric
 * value with a command name string.
 */
using welbeTra.Core.Common.Network.Rest.Enums;

namespace welbeTra.Core.Units.Doctors.API
{
    class DoctorsApiCommand : TypesafeEnum
    {
        public DoctorsApiCommand(int value, string name) : base(value, name)
        {
        }

        public static readonly DoctorsApiCommand GetUpdatedDoctors = new DoctorsApiCommand(1, "get_updated_doctors");
        public static readonly DoctorsApiCommand GetDoctors = new DoctorsApiCommand(2, "get_doctors");
        public static readonly DoctorsApiCommand SaveDoctor = new DoctorsApiCommand(3, "save_doctor");
        /// <summary>
        /// This field's name has an On prefix, but its name string is plain update_doctor.
        /// </summary>
        public static readonly DoctorsApiCommand OnUpdateDoctor = new DoctorsApiCommand(4, "update_doctor");
    }
}
