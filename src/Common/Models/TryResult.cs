/*
 * Non-generic static factories named like the generic result types, so calls such as
 * TryResult.Create(true, x) infer TResult from the arguments. Each Unsucceed builds a failed
 * result holding default(TResult). TryApiResult.Unsucceed defaults errorKey to an empty string,
 * while Create defaults it to null, so code that reads ErrorKey should handle both.
 */
using welbeTra.Core.Common.Network.Rest.Enums;

namespace welbeTra.Core.Common.Models
{
    public static class TryResult
    {
        public static TryResult<TResult> Create<TResult>(bool operationSucceeded, TResult result)
        {
            return new TryResult<TResult>(operationSucceeded, result);
        }
        
        public static TryResult<TResult> Unsucceed<TResult>()
        {
            return new TryResult<TResult>(false, default(TResult));
        }
    }
    
    public static class TryDetailResult
    {
        public static TryDetailResult<TResult> Create<TResult>(bool operationSucceeded, TResult result, string message = null)
        {
            return new TryDetailResult<TResult>(operationSucceeded, result, message);
        }
        
        public static TryDetailResult<TResult> Unsucceed<TResult>(string message = null)
        {
            return new TryDetailResult<TResult>(false, default(TResult), message);
        }
    }
    
    public static class TryApiResult
    {
        public static TryApiResult<TResult> Create<TResult>(bool operationSucceeded, TResult result, string errorKey = null)
        {
            return new TryApiResult<TResult>(operationSucceeded, result, errorKey);
        }
        
        public static TryApiResult<TResult> Unsucceed<TResult>(string errorKey = "")
        {
            return new TryApiResult<TResult>(false, default(TResult), errorKey);
        }
    }
    
    public static class TryOfflineApiResult
    {
        /// <summary>
        /// Always pairs true with ApiResult.Success and an empty error key.
        /// </summary>
        public static TryOfflineApiResult<TResult> Success<TResult>(TResult result)
        {
            return new TryOfflineApiResult<TResult>(true, result, ApiResult.Success, string.Empty);
        }
        
        /// <summary>
        /// The flag and apiResult are stored as given, even when they disagree, and the error key
        /// is always empty.
        /// </summary>
        public static TryOfflineApiResult<TResult> Create<TResult>(bool operationSucceeded, TResult result, ApiResult apiResult)
        {
            return new TryOfflineApiResult<TResult>(operationSucceeded, result, apiResult, string.Empty);
        }
        
        /// <summary>
        /// Failure with the given ApiResult; errorKey is optional.
        /// </summary>
        public static TryOfflineApiResult<TResult> Unsucceed<TResult>(ApiResult apiResult, string errorKey = "")
        {
            return new TryOfflineApiResult<TResult>(false, default(TResult), apiResult, errorKey);
        }
    }
}
