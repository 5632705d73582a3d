/*
 * API type codes grouped by hundreds: activation at 100, login at 200, profile and catalog
 * entities in the 300s, and orders, duties, callouts, payments and cashbox in the 400s. Report is
 * 500, although it is declared before Payment and Cashbox.
 */
namespace welbeTra.Core.Common.Network.Rest.Enums
{
	public enum ApiType
	{
		Activation = 100,
		Login = 200,
		Profile = 300,
		Patient = 301,
		Doctor = 302,
		Clinic = 303,
		Region = 304,
		City = 305,
		Company = 306,
		Department = 307,
		User = 308,
		Discount = 309,
		Service = 310,
		Material = 311,
		ServiceCategories = 313,
		MaterialCategories = 314,
		Order = 401,
		OrderRefund = 402,
		Duty = 403,
		Callout = 404,
		Report = 500,
		Payment = 405,
		Cashbox = 406
	}
}
