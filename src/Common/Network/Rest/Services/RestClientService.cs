/*
 * Sends JSON POST requests, GET requests and multipart file uploads over one shared HttpClient,
 * and wraps every outcome in a TryHttpResult instead of letting exceptions escape. The overloads
 * with fewer parameters forward to the fullest overload, passing null headers, null progress or
 * CancellationToken.None. A non-success status code is turned into a message by the injected
 * IRestExceptionHandlerService, and any thrown exception becomes an unsuccessful result that
 * carries the exception message. The streaming methods read the body in BufferSize chunks into a
 * byte list, then decode it as UTF-8 and either deserialize it with Newtonsoft.Json or return the
 * text. Each call first resets the client Timeout if it differs from the relevant default.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using welbeTra.Core.Common.Models;
using welbeTra.Core.Common.Models.DTO;
using welbeTra.Core.Common.Network.Rest.Abstractions;
using welbeTra.Core.Common.Network.Rest.Models.File;
using welbeTra.Core.Common.Network.Rest.Models.Progress;
using Newtonsoft.Json;

namespace welbeTra.Core.Common.Network.Rest.Services
{
    /// <summary>
    /// Implements IRestClientService with one HttpClient per service instance, so concurrent calls
    /// share its connection pool and its Timeout setting.
    /// </summary>
    internal class RestClientService : IRestClientService
    {
        /// <summary>
        /// Created in the constructor and never replaced or disposed here; every request method
        /// sends through it.
        /// </summary>
        private readonly HttpClient _client;

        /// <summary>
        /// Applied before each JSON POST and GET; static but not readonly, so a change would affect
        /// every instance.
        /// </summary>
        private static TimeSpan DefaultTimeout = TimeSpan.FromSeconds(30);
        /// <summary>
        /// Applied before multipart uploads; it currently equals DefaultTimeout, so switching
        /// between upload and JSON calls never changes the client Timeout.
        /// </summary>
        private static TimeSpan DefaultFileTimeout = TimeSpan.FromSeconds(30);

        private readonly IRestExceptionHandlerService _restExceptionHandlerService;

        /// <summary>
        /// Size in bytes of each read from a response stream; a body of N bytes takes about N /
        /// 1024 reads, rounded up.
        /// </summary>
        private readonly int BufferSize = 1024;

        public RestClientService(IRestExceptionHandlerService iRestExceptionHandlerService)
        {
            _client = new HttpClient();
            _restExceptionHandlerService = iRestExceptionHandlerService;
        }

        /// <summary>
        /// Exposes the shared client, so settings changed through it affect every later call.
        /// HttpClient rejects Timeout changes once it has sent a request, so a Timeout set here
        /// would make the reset inside each method throw, and that call would return a failure.
        /// </summary>
        public HttpClient Client => _client;

        /// <summary>
        /// Shorthand overload that forwards with null headers; the chain continues with null
        /// progress and then CancellationToken.None.
        /// </summary>
        public virtual Task<TryHttpResult<TResponse>> FetchFileAsync<TRequest, TResponse>(TRequest data, string url)
            where TResponse : FileResponse, new()
        {
            return FetchFileAsync<TRequest, TResponse>(data, url, null);
        }

        public virtual Task<TryHttpResult<TResponse>> FetchFileAsync<TRequest, TResponse>(TRequest data, string url,
            Dictionary<string, string> headers)
            where TResponse : FileResponse, new()
        {
            return FetchFileAsync<TRequest, TResponse>(data, url, headers, null);
        }

        public virtual Task<TryHttpResult<TResponse>> FetchFileAsync<TRequest, TResponse>(TRequest data, string url,
            Dictionary<string, string> headers,
            IProgress<ProgressDownloadBytes> progress) where TResponse : FileResponse, new()
        {
            return FetchFileAsync<TRequest, TResponse>(data, url, headers, progress, CancellationToken.None);
        }

        /// <summary>
        /// POSTs data as JSON and deserializes the streamed response body into TResponse, which
        /// must be a FileResponse with a parameterless constructor.
        /// </summary>
        public virtual async Task<TryHttpResult<TResponse>> FetchFileAsync<TRequest, TResponse>(TRequest data, string url,
            Dictionary<string, string> headers,
            IProgress<ProgressDownloadBytes> progress, CancellationToken token) where TResponse : FileResponse, new()
        {
            TryHttpResult<TResponse> result;

            try
            {

                using (HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, url))
                {
                    List<byte> finalData = new List<byte>();

                    string json = JsonConvert.SerializeObject(data);

                    // Passes a null callback, so this request body reports no upload progress.
                    request.Content = new ProgressStringContent(json, Encoding.UTF8, "application/json", null);

                    if (headers != null)
                    {
                        foreach (KeyValuePair<string, string> kvp in headers)
                        {
                            request.Headers.Add(kvp.Key, kvp.Value);
                        }
                    }

                    // Only assigns the Timeout when it differs. With both defaults at 30 seconds,
                    // the assignment normally happens on the first call only, before any request
                    // has been sent.
                    if (_client.Timeout != DefaultTimeout)
                        _client.Timeout = DefaultTimeout;

                    // ResponseHeadersRead makes SendAsync return once the headers arrive, so the
                    // body is pulled chunk by chunk below instead of being buffered by HttpClient
                    // first. The token cancels the wait for the headers.
                    using (HttpResponseMessage response = await _client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, token).ConfigureAwait(false))
                    {
                        long fileSize = response.Content.Headers.ContentLength != null ? response.Content.Headers.ContentLength.Value : -1;

                        if (!response.IsSuccessStatusCode)
                        {
                            // The result keeps the real status code, and the handler supplies the
                            // message text for it.
                            result = TryHttpResult.Unsucceed<TResponse>(_restExceptionHandlerService.Handle(response.StatusCode), response.StatusCode);
                        }
                        else
                        {
                            using (Stream stream = await response.Content.ReadAsStreamAsync().ConfigureAwait(false))
                            {
                                long totalBytesRead = 0L;
                                byte[] buffer = new byte[BufferSize];
                                bool moreToRead = true;

                                do
                                {
                                    // Checks for cancellation between chunks. The
                                    // OperationCanceledException it throws is caught below and
                                    // becomes an unsuccessful result.
                                    token.ThrowIfCancellationRequested();

                                    int bytesRead = await stream.ReadAsync(buffer, 0, buffer.Length, token).ConfigureAwait(false);

                                    // ReadAsync returns 0 only at the end of the stream, which
                                    // ends the loop. An empty body therefore yields an empty byte
                                    // list and an empty string.
                                    if (bytesRead == 0)
                                    {
                                        moreToRead = false;
                                    }
                                    else
                                    {
                                        // A full read appends the whole buffer. A partial read
                                        // copies only the filled prefix, so leftover bytes from
                                        // the previous chunk are not appended. For example, a
                                        // 2500-byte body read as 1024, 1024 and 452 bytes gives
                                        // exactly 2500 bytes.
                                        if (bytesRead == buffer.Length)
                                        {
                                            finalData.AddRange(buffer);
                                        }
                                        else
                                        {
                                            byte[] lastbuffer = new byte[bytesRead];
                                            Array.Copy(buffer, lastbuffer, bytesRead);
                                            finalData.AddRange(lastbuffer);
                                        }

                                        totalBytesRead += bytesRead;
                                    }
                                }
                                while (moreToRead);

                                // The bytes are decoded in one pass after all reads, so a
                                // multi-byte UTF-8 character split across two chunks still decodes
                                // correctly.
                                string stringResult = Encoding.UTF8.GetString(finalData.ToArray(), 0, finalData.Count);
                                result = TryHttpResult.Create<TResponse>(true, JsonConvert.DeserializeObject<TResponse>(stringResult), null,HttpStatusCode.OK);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Catches everything, including timeouts, cancellation, malformed headers and JSON
                // errors, and reports HttpStatusCode.OK. Callers must check the success flag, not
                // the status code, to tell this case apart.
                result = TryHttpResult.Unsucceed<TResponse>(e.Message, HttpStatusCode.OK);
            }

            return result;
        }

        /// <summary>
        /// Shorthand overload forwarding with null headers; the chain then supplies null progress
        /// and CancellationToken.None.
        /// </summary>
        public virtual Task<TryHttpResult<TResponse>> PostAsync<TRequest, TResponse>(TRequest data, string url)
        {
            return PostAsync<TRequest, TResponse>(data, url, null);
        }

        public virtual Task<TryHttpResult<TResponse>> PostAsync<TRequest, TResponse>(TRequest data, string url, Dictionary<string, string> headers)
        {
            return PostAsync<TRequest, TResponse>(data, url, headers, null);
        }

        public virtual Task<TryHttpResult<TResponse>> PostAsync<TRequest, TResponse>(TRequest data, string url,
            Dictionary<string, string> headers, IProgress<ProgressCompleted> progress)
        {
            return PostAsync<TRequest, TResponse>(data, url, headers, progress, CancellationToken.None);
        }

        /// <summary>
        /// POSTs data as JSON and deserializes the response into TResponse. The same progress sink
        /// receives values from the request content callback and percentages of the response
        /// download.
        /// </summary>
        public virtual async Task<TryHttpResult<TResponse>> PostAsync<TRequest, TResponse>(TRequest data, string url,
            Dictionary<string, string> headers,
            IProgress<ProgressCompleted> progress, CancellationToken token)
        {
            TryHttpResult<TResponse> result;

            try
            {
                using (HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, url))
                {
                    List<byte> finalData = new List<byte>();

                    string json = JsonConvert.SerializeObject(data);

                    Action<double> progressAction = null;

                    if (progress != null)
                    {
                        // Wraps each raw double in a ProgressCompleted, so ProgressStringContent
                        // needs only an Action<double> and no knowledge of the IProgress type. The
                        // callback stays null when no progress sink is given.
                        progressAction = (progressValue) =>
                        {
                            progress.Report(new ProgressCompleted(progressValue));
                        };
                    }

                    request.Content = new ProgressStringContent(json, Encoding.UTF8, "application/json", progressAction);

                    if (headers != null)
                    {
                        foreach (KeyValuePair<string, string> kvp in headers)
                        {
                            request.Headers.Add(kvp.Key, kvp.Value);
                        }
                    }

                    if (_client.Timeout != DefaultTimeout)
                        _client.Timeout = DefaultTimeout;

                    // Reads headers first so that download progress can be reported per chunk as
                    // the body arrives.
                    using (HttpResponseMessage response = await _client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, token).ConfigureAwait(false))
                    {
                        // Uses -1 when the response has no Content-Length, for example with
                        // chunked transfer encoding.
                        long fileSize = response.Content.Headers.ContentLength != null ? response.Content.Headers.ContentLength.Value : -1;
                        // Without a known length no percentage can be computed, so download
                        // progress is reported only when a length is present and a sink was given.
                        bool canReportProgress = fileSize != -1 && progress != null;

                        if (!response.IsSuccessStatusCode)
                        {
                            result = TryHttpResult.Unsucceed<TResponse>(_restExceptionHandlerService.Handle(response.StatusCode), response.StatusCode);
                        }
                        else
                        {
                            using (Stream stream = await response.Content.ReadAsStreamAsync().ConfigureAwait(false))
                            {
                                long totalBytesRead = 0L;
                                byte[] buffer = new byte[BufferSize];
                                bool moreToRead = true;

                                do
                                {
                                    token.ThrowIfCancellationRequested();

                                    int bytesRead = await stream.ReadAsync(buffer, 0, buffer.Length, token).ConfigureAwait(false);

                                    if (bytesRead == 0)
                                    {
                                        moreToRead = false;
                                    }
                                    else
                                    {
                                        if (bytesRead == buffer.Length)
                                        {
                                            finalData.AddRange(buffer);
                                        }
                                        else
                                        {
                                            byte[] lastbuffer = new byte[bytesRead];
                                            Array.Copy(buffer, lastbuffer, bytesRead);
                                            finalData.AddRange(lastbuffer);
                                        }

                                        totalBytesRead += bytesRead;

                                        if (canReportProgress)
                                        {
                                            // Reports a percentage of the declared length. With a
                                            // Content-Length of 2048 and 1024-byte reads, it
                                            // reports 50 and then 100.
                                            progress.Report(new ProgressCompleted(((double)totalBytesRead / (double)fileSize) * 100));
                                        }
                                    }
                                }
                                while (moreToRead);

                                string stringResult = Encoding.UTF8.GetString(finalData.ToArray(), 0, finalData.Count);
                                // Success results always carry HttpStatusCode.OK, even when the
                                // server answered with another 2xx code.
                                result = TryHttpResult.Create<TResponse>(true, JsonConvert.DeserializeObject<TResponse>(stringResult),null, HttpStatusCode.OK);

                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                result = TryHttpResult.Unsucceed<TResponse>(e.Message, HttpStatusCode.OK);
            }

            return result;
        }

        /// <summary>
        /// Shorthand overload forwarding with null headers; the next overload adds
        /// CancellationToken.None.
        /// </summary>
        public virtual Task<TryHttpResult<TResponse>> GetAsync<TResponse>(string url)
        {
            return GetAsync<TResponse>(url, null);
        }

        public virtual Task<TryHttpResult<TResponse>> GetAsync<TResponse>(string url, Dictionary<string, string> headers)
        {
            return GetAsync<TResponse>(url, headers, CancellationToken.None);
        }

        /// <summary>
        /// Sends a GET without a body and deserializes the response into TResponse; no progress is
        /// reported.
        /// </summary>
        public virtual async Task<TryHttpResult<TResponse>> GetAsync<TResponse>(string url, Dictionary<string, string> headers,
            CancellationToken token)
        {
            TryHttpResult<TResponse> result;

            try
            {
                using (HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, url))
                {
                    if (headers != null)
                    {
                        foreach (KeyValuePair<string, string> kvp in headers)
                        {
                            request.Headers.Add(kvp.Key, kvp.Value);
                        }
                    }

                    if (_client.Timeout != DefaultTimeout)
                        _client.Timeout = DefaultTimeout;

                    // Uses the default completion option, so HttpClient buffers the whole body
                    // before returning. The token and the Timeout therefore cover the full
                    // download.
                    using (HttpResponseMessage response = await _client.SendAsync(request, token).ConfigureAwait(false))
                    {
                        if (!response.IsSuccessStatusCode)
                        {
                            result = TryHttpResult.Unsucceed<TResponse>(_restExceptionHandlerService.Handle(response.StatusCode), response.StatusCode);
                        }
                        else
                        {
                            // ReadAsStringAsync decodes the body using the charset declared in the
                            // response headers when one is present, unlike the fixed UTF-8
                            // decoding in the streaming methods.
                            string stringResult = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                            result = TryHttpResult.Create<TResponse>(true, JsonConvert.DeserializeObject<TResponse>(stringResult), null, HttpStatusCode.OK);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                result = TryHttpResult.Unsucceed<TResponse>(e.Message, HttpStatusCode.OK);
            }

            return result;
        }

        /// <summary>
        /// Uploads one file as multipart/form-data and returns the response body as an
        /// undeserialized string. The progress percentages cover only the download of the response,
        /// not the upload.
        /// </summary>
        public virtual async Task<TryHttpResult<string>> TryPostFileAsync(string url, Dictionary<string, string> headers, FileDTO fileData, IProgress<ProgressCompleted> progress, CancellationToken token)
        {
            TryHttpResult<string> result;

            try
            {
                using (HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, url))
                {
                    List<byte> finalData = new List<byte>();

                    Action<double> progressAction = null;

                    if (progress != null)
                    {
                        progressAction = (progressValue) =>
                        {
                            progress.Report(new ProgressCompleted(progressValue));
                        };
                    }

                    // A boundary of fixed dashes plus a GUID in N format (32 hex digits, no
                    // hyphens) is unique per request, so it is unlikely to occur inside the file
                    // bytes.
                    string boundary = string.Format("----------{0:N}", Guid.NewGuid());

                    MultipartFormDataContent multipartContent = new MultipartFormDataContent(boundary);

                    // headers is iterated without a null check, so null headers throw here. The
                    // catch below then turns that into an unsuccessful result, and the shorthand
                    // overloads pass headers through unchanged.
                    foreach (KeyValuePair<string, string> kvp in headers)
                    {
                        request.Headers.Add(kvp.Key, kvp.Value);
                    }

                    ByteArrayContent byteArrayContent = new ByteArrayContent(fileData.FileData);
                    // TryAddWithoutValidation sets the part's Content-Type to FileType without
                    // parsing it, so an unusual media type string does not throw at this point.
                    byteArrayContent.Headers.TryAddWithoutValidation("Content-Type", fileData.FileType);


                    // The form field is named "file", and FileName is sent as the part's file name
                    // in its Content-Disposition header.
                    multipartContent.Add(byteArrayContent, "file", fileData.FileName);

                    request.Content = multipartContent;

                    // Applies the upload timeout, which follows the same rule as the JSON timeout:
                    // the assignment happens only when the value differs.
                    if (_client.Timeout != DefaultFileTimeout)
                        _client.Timeout = DefaultFileTimeout;

                    using (HttpResponseMessage response = await _client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, token).ConfigureAwait(false))
                    {
                        long fileSize = response.Content.Headers.ContentLength != null ? response.Content.Headers.ContentLength.Value : -1;
                        // fileSize is the length of the server's response, so percentages show how
                        // much of the reply has arrived.
                        bool canReportProgress = fileSize != -1 && progress != null;

                        if (!response.IsSuccessStatusCode)
                        {
                            result = TryHttpResult.Unsucceed<string>(_restExceptionHandlerService.Handle(response.StatusCode), response.StatusCode);
                        }
                        else
                        {
                            using (Stream stream = await response.Content.ReadAsStreamAsync().ConfigureAwait(false))
                            {
                                long totalBytesRead = 0L;
                                byte[] buffer = new byte[BufferSize];
                                bool moreToRead = true;

                                do
                                {
                                    token.ThrowIfCancellationRequested();

                                    int bytesRead = await stream.ReadAsync(buffer, 0, buffer.Length, token).ConfigureAwait(false);

                                    if (bytesRead == 0)
                                    {
                                        moreToRead = false;
                                    }
                                    else
                                    {
                                        if (bytesRead == buffer.Length)
                                        {
                                            finalData.AddRange(buffer);
                                        }
                                        else
                                        {
                                            byte[] lastbuffer = new byte[bytesRead];
                                            Array.Copy(buffer, lastbuffer, bytesRead);
                                            finalData.AddRange(lastbuffer);
                                        }

                                        totalBytesRead += bytesRead;

                                        if (canReportProgress)
                                        {
                                            progress.Report(new ProgressCompleted(((double)totalBytesRead / (double)fileSize) * 100));
                                        }
                                    }
                                }
                                while (moreToRead);

                                // Returns the decoded response text as-is, with no JSON
                                // deserialization, and an empty body gives an empty string.
                                string guid = Encoding.UTF8.GetString(finalData.ToArray(), 0, finalData.Count);
                                result = TryHttpResult.Create<string>(true, guid, null, HttpStatusCode.OK);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // As in the other methods, exceptions become a failure whose status code is OK, so
                // only the success flag marks the error.
                result = TryHttpResult.Unsucceed<string>(e.Message, HttpStatusCode.OK);
            }

            return result;
        }

        /// <summary>
        /// Forwards with CancellationToken.None.
        /// </summary>
        public virtual Task<TryHttpResult<string>> TryPostFileAsync(string url, Dictionary<string, string> headers, FileDTO fileData, IProgress<ProgressCompleted> progress)
        {
            return TryPostFileAsync(url, headers, fileData, progress, CancellationToken.None);
        }

        /// <summary>
        /// Forwards with null progress. headers is still required to be non-null.
        /// </summary>
        public virtual Task<TryHttpResult<string>> TryPostFileAsync(string url, Dictionary<string, string> headers, FileDTO fileData)
        {
            return TryPostFileAsync(url, headers, fileData, null);
        }
    }
}
