/*
 * Result wrappers that report whether an operation succeeded. Try carries only the flag, which
 * defaults to true. TryResult<TResult> adds a value; TryApiResult adds an error key and
 * TryOfflineApiResult adds an ApiResult on top of that. On a separate branch, TryDetailResult adds
 * a message and TryHttpResult adds an HTTP status code. All members are set only in constructors,
 * so instances do not change after creation.
 */
using welbeTra.Core.Common.Network.Rest.Enums;

namespace welbeTra.Core.Common.Models
{
    public class Try
    {
        public bool OperationSucceeded { get; private set; }
        
        /// <summary>
        /// A parameterless Try always means success.
        /// </summary>
        public Try() : this(true)
        {
        }

        public Try(bool operationSucceeded)
        {
            OperationSucceeded = operationSucceeded;
        }
    }

        
    public class TryResult<TResult>
    {
        public bool OperationSucceeded { get; private set; }
        public TResult Result { get; private set; }

        /// <summary>
        /// When result is omitted it is default(TResult), for example null for reference types or 0
        /// for int.
        /// </summary>
        public TryResult(bool operationSucceeded, TResult result = default)
        {
            OperationSucceeded = operationSucceeded;
            Result = result;
        }
    }

    public class TryApiResult<TResult> : TryResult<TResult>
    {
        public TryApiResult(bool operationSucceeded, TResult result, string errorKey) : base(operationSucceeded, result)
        {
            ErrorKey = errorKey;
        }

        public string ErrorKey { get; private set; }
    }
    
    public class TryOfflineApiResult<TResult> : TryApiResult<TResult>
    {
        /// <summary>
        /// Kept apart from OperationSucceeded, and the constructor does not check that the two
        /// agree.
        /// </summary>
        public readonly ApiResult ApiResult;
        
        public TryOfflineApiResult(bool operationSucceeded, TResult result, ApiResult apiResult, string errorKey) : base(operationSucceeded, result, errorKey)
        {
            ApiResult = apiResult;
        }
    }
    
    public class TryDetailResult<TResult> : TryResult<TResult>
    {
        public TryDetailResult(bool operationSucceeded, TResult result, string message = null) : base(operationSucceeded, result)
        {
            ExceptionMessage = message;
        }

        public string ExceptionMessage { get; private set; }
    }
    
    /// <summary>
    /// Non-generic factory, so callers can write TryHttpResult.Create(true, value) and let the
    /// compiler infer TResult.
    /// </summary>
    public static class TryHttpResult
    {
        public static TryHttpResult<TResult> Create<TResult>(bool operationSucceeded, TResult result, string message = null, System.Net.HttpStatusCode statusCode = System.Net.HttpStatusCode.OK)
        {
            return new TryHttpResult<TResult>(operationSucceeded, result, message, statusCode);
        }
        
        /// <summary>
        /// The status defaults to OK even for a failure, so callers that care must pass the real
        /// code.
        /// </summary>
        public static TryHttpResult<TResult> Unsucceed<TResult>(string message = null, System.Net.HttpStatusCode statusCode = System.Net.HttpStatusCode.OK)
        {
            return new TryHttpResult<TResult>(false, default(TResult), message, statusCode);
        }
    }
    
    public class TryHttpResult<TResult> : TryDetailResult<TResult>
    {
        public TryHttpResult(bool operationSucceeded, TResult result, string message = null, System.Net.HttpStatusCode statusCode = System.Net.HttpStatusCode.OK) : base(operationSucceeded, result, message)
        {
            StatusCode = statusCode;
        }

        public System.Net.HttpStatusCode StatusCode { get; private set; }
    }
}
