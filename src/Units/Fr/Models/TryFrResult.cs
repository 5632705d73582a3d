/*
 * Pairs a success flag with a result value of any type; the static Create lets the type argument
 * be inferred from the value passed.
 */
namespace welbeTra.Core.Units.Fr.Models
{
	public static class TryFrResult
	{
		public static TryFrResult<TResult> Create<TResult>(bool operationSucceed, TResult resultCode)
		{
			return new TryFrResult<TResult>(operationSucceed, resultCode);
		}
	}

	public class TryFrResult<TResult>
	{
		public bool OperationSucceed { get; private set; }

		public TResult Result { get; private set; }

		public TryFrResult(bool operationSucceed, TResult result)
		{
			this.OperationSucceed = operationSucceed;
			this.Result = result;
		}
	}
}
