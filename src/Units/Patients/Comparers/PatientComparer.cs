/*
 * Sorts patients by an ordinal comparison of "LastName Name PaternalName" joined with spaces. A
 * null x sorts first, and that check comes before the check on y. The single shared comparer is
 * reached through Instance.
 */
using welbeTra.Core.Units.Patients.Models;

using System.Collections.Generic;

namespace welbeTra.Core.Units.Patients.Comparers
{
    public class PatientComparer : IComparer<PatientPOCO>
    {
        private PatientComparer()
        { }

        public int Compare(PatientPOCO x, PatientPOCO y)
        {
            if(x == null)
                return -1;
            if(y == null)
                return 1;
            string rhs = $"{x.LastName} {x.Name} {x.PaternalName}";
            string lhs = $"{y.LastName} {y.Name} {y.PaternalName}";
            // Ordinal comparison is case-sensitive, so "Zed" sorts before "adams".
            return string.Compare(rhs, lhs, System.StringComparison.Ordinal);
        }

        public static IComparer<PatientPOCO> Instance { get; } = new PatientComparer();
    }
}
