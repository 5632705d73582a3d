/*
 * Carries an Operation value and an Id string to a view model.
 */
using welbeTra.Core.Common.Enums;

namespace welbeTra.Core.Common.Models
{
    public class ViewModelOperationParameter
    {
        public Operation Operation;
        public string Id;
    }
}
