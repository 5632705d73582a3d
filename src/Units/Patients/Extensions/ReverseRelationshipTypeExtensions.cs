/*
 * Maps a relationship type to the type seen from the other patient's side. Children and Paternal
 * swap with each other, and so do Grandchildren and Grandparent.
 */
using welbeTra.Core.Units.Patients.Enums;

namespace welbeTra.Core.Units.Patients.Extensions
{
    public static class ReverseRelationshipTypeExtensions
    {
        #region Public Methods

        public static PatientRelationshipsEnum ReverseType(this PatientRelationshipsEnum currentType)
        {
            switch(currentType)
            {
                case PatientRelationshipsEnum.Children: return PatientRelationshipsEnum.Paternal;
                case PatientRelationshipsEnum.Paternal: return PatientRelationshipsEnum.Children;
                case PatientRelationshipsEnum.Grandchildren: return PatientRelationshipsEnum.Grandparent;
                case PatientRelationshipsEnum.Grandparent: return PatientRelationshipsEnum.Grandchildren;
                // Every other value, such as Marriage, Brotherly or an undefined number, comes
                // back unchanged; Marriage gives Marriage.
                default: return currentType;
            }
        }

        #endregion
    }
}
