/*
 * Pairs a DutyBroken flag with an FrErrorCode; unlike the other result types, both properties stay
 * publicly settable.
 */
using welbeTra.Core.Units.Fr.Enums;

namespace welbeTra.Core.Units.Fr.Models
{
	public class FrDutyResult
	{
		public bool DutyBroken { get; set; }

		public FrErrorCode ResultCode { get; set; }

		public FrDutyResult(bool dutyBroken, FrErrorCode resultCode)
		{
			this.DutyBroken = dutyBroken;
			this.ResultCode = resultCode;
		}
	}
}
