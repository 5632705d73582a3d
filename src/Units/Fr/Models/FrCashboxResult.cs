/*
 * Carries a money amount together with the FrErrorCode of the same operation; the private setters
 * fix both once constructed.
 */
using welbeTra.Core.Units.Fr.Enums;

namespace welbeTra.Core.Units.Fr.Models
{
	public class FrCashboxResult
	{
		public double MoneyAmount { get; private set; }

		public FrErrorCode ResultCode { get; private set; }

		public FrCashboxResult(double moneyAmount, FrErrorCode resultCode)
		{
			this.MoneyAmount = moneyAmount;
			this.ResultCode = resultCode;
		}
	}
}
