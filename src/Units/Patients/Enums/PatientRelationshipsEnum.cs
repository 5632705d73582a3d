/*
 * Lists relationship kinds with explicit values 0 through 5, which fixes the number stored for
 * each kind.
 */
namespace welbeTra.Core.Units.Patients.Enums
{
    public enum PatientRelationshipsEnum
	{
		Marriage = 0,

		Brotherly = 1,

		Paternal = 2,

		Grandparent = 3,

		Children = 4,

		Grandchildren = 5,
	}
}
