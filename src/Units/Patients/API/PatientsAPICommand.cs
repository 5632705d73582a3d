/*
 * Defines patient API commands as typed constants, each pairing a number with a string name held
 * by the TypesafeEnum base.
 */
namespace welbeTra.Core.Units.Patients.API
{
	using welbeTra.Core.Common.Network.Rest.Enums;

	internal class PatientsApiCommand : TypesafeEnum
	{
		public static readonly PatientsApiCommand GetUpdatedPatients = new PatientsApiCommand(1,  "get_updated_patients");
		public static readonly PatientsApiCommand GetPatients        = new PatientsApiCommand(2,  "get_patients");
		public static readonly PatientsApiCommand SavePatient        = new PatientsApiCommand(3,  "save_patient");
		/// <summary>
		/// The string name drops the "On" of the field name.
		/// </summary>
		public static readonly PatientsApiCommand OnUpdatePatient    = new PatientsApiCommand(4,  "update_patient");
		public static readonly PatientsApiCommand FindPatientByPhone = new PatientsApiCommand(5,  "find_patient_by_phone");

		/// <summary>
		/// Public, so other code can create more commands; values 1 to 5 are already used above.
		/// </summary>
		public PatientsApiCommand(int value, string name) : base(value, name) { }
	}
}
