/*
 * Declares a fixed set of company API command constants, each handing an integer and a snake_case
 * command string to the TypesafeEnum base constructor.
 */
using welbeTra.Core.Common.Network.Rest.Enums;

namespace welbeTra.Core.Units.Companies.API
{
    class CompanyApiCommand : TypesafeEnum
    {
        /// <summary>
        /// Being public, this constructor lets callers create commands beyond the three static
        /// ones.
        /// </summary>
        public CompanyApiCommand(int value, string name) : base(value, name) { }

        public static readonly CompanyApiCommand GetUpdatedCompanies = new CompanyApiCommand(1, "get_updated_companies");
        public static readonly CompanyApiCommand GetCompanies = new CompanyApiCommand(2, "get_companies");
        public static readonly CompanyApiCommand OnUpdateCompany = new CompanyApiCommand(2, "update_company");
    }
}
