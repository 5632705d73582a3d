/*
 * Wraps only an FrErrorCode, which is set once through the constructor.
 */
using welbeTra.Core.Units.Fr.Enums;

namespace welbeTra.Core.Units.Fr.Models
{
	public class FrResult
	{
		public FrErrorCode ResultCode { get; private set; }

		public FrResult(FrErrorCode resultCode)
		{
			this.ResultCode = resultCode;
		}
	}
}
