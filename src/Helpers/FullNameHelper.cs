using System.Linq;

namespace welbeTra.Core.Helpers
{
    public static class FullNameHelper
    {
        /// <summary>
        /// "LastName Name PaternalName", leaving out the empty parts.
        /// </summary>
        public static string GetFullName(string lastName, string name, string paternalName)
        {
            return string.Join(" ", new[] { lastName, name, paternalName }.Where(x => !string.IsNullOrWhiteSpace(x)));
        }
    }
}
