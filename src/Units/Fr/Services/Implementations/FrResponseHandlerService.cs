using welbeTra.Core.Units.Fr.Enums;
using welbeTra.Core.Units.Fr.Services.Abstractions;

namespace welbeTra.Core.Units.Fr.Services.Implementations
{
	public class FrResponseHandlerService : IFrResponseHandlerService
	{
		/// <summary>
		/// Only Ok counts as passing; every other code, including values not named in the
		/// enum, returns false.
		/// </summary>
		public bool CheckResponse(FrErrorCode response)
		{
			switch (response)
			{
				case FrErrorCode.Ok:
					return true;
				default:
					return false;
			}
		}
	}
}
