/*
 * Defines the clinics API commands as fixed instances of TypesafeEnum, each pairing an integer
 * value with a snake_case name string.
 */
using welbeTra.Core.Common.Network.Rest.Enums;

namespace welbeTra.Core.Units.Clinics.API {
	internal class ClinicsApiCommand : TypesafeEnum {
		public ClinicsApiCommand(
			int value,
			string name) : base(value, name) {
		}

		/// <summary>
		/// Values run from 1 to 4, one per command, and each name differs from the others.
		/// </summary>
		public static readonly ClinicsApiCommand GetUpdatedClinics = new ClinicsApiCommand(1, "get_updated_clinics");
		public static readonly ClinicsApiCommand GetClinics        = new ClinicsApiCommand(2, "get_clinics");
		public static readonly ClinicsApiCommand SaveClinic        = new ClinicsApiCommand(3, "save_clinic");
		/// <summary>
		/// The name string is "update_clinic", without the On prefix that the field name carries.
		/// </summary>
		public static readonly ClinicsApiCommand OnUpdateClinic    = new ClinicsApiCommand(4, "update_clinic");
	}
}
