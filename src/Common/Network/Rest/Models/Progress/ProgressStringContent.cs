/*
 * HTTP content that encodes a string to bytes and passes them, together with the progress
 * callback, to ProgressByteArrayContent. The shorter constructors chain to the full one, which
 * defaults the encoding to UTF-8 and the media type to text/plain.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;

namespace welbeTra.Core.Common.Network.Rest.Models.Progress
{
    internal class ProgressStringContent : ProgressByteArrayContent
    {
        public ProgressStringContent(string content, Action<double> progress) : this(content, null, null, progress)
        {
        }

        public ProgressStringContent(string content, Encoding encoding, Action<double> progress) : this(content,
            encoding, null, progress)
        {
        }

        public ProgressStringContent(string content, Encoding encoding, string mediaType, Action<double> progress)
            : base(GetByteArray(content, encoding), progress)
        {
            // The charset names the same encoding that GetByteArray used, for example utf-8 when
            // none is given, so the receiver can decode the bytes as they were written.
            Headers.ContentType = new MediaTypeHeaderValue(mediaType ?? "text/plain")
            {
                CharSet = (encoding ?? Encoding.UTF8).WebName
            };
        }

        /// <summary>
        /// Static because it runs inside the base-constructor call, before the instance exists.
        /// </summary>
        private static byte[] GetByteArray(string content, Encoding encoding)
        {
            return (encoding ?? Encoding.UTF8).GetBytes(content);
        }
    }
}
