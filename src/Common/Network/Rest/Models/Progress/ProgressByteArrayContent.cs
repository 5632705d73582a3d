/*
 * HTTP request body over a byte array that writes 4096 bytes at a time and reports progress after
 * each write.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace welbeTra.Core.Common.Network.Rest.Models.Progress
{
    /// <summary>
    /// Sends the bytes in chunks and reports the share sent so far, from 0 to 100.
    /// </summary>
    internal class ProgressByteArrayContent : HttpContent
    {
        private const int ChunkSize = 4096;
        private readonly byte[] _content;
        private readonly Action<double> _progress;

        public ProgressByteArrayContent(byte[] content, Action<double> progress)
        {
            _content = content ?? throw new ArgumentNullException(nameof(content));
            _progress = progress;
        }

        protected override async Task SerializeToStreamAsync(Stream stream, TransportContext context)
        {
            for (var sent = 0; sent < _content.Length; sent += ChunkSize)
            {
                // The last chunk is shorter when the length is not a multiple of ChunkSize.
                var size = Math.Min(ChunkSize, _content.Length - sent);
                await stream.WriteAsync(_content, sent, size).ConfigureAwait(false);
                // Progress counts the bytes written so far: 10000 bytes report 40.96, 81.92 and
                // 100, and an empty array writes and reports nothing.
                _progress?.Invoke(100.0 * (sent + size) / _content.Length);
            }
        }

        /// <summary>
        /// The length is always known, so the request can carry a Content-Length header instead of
        /// being chunked.
        /// </summary>
        protected override bool TryComputeLength(out long length)
        {
            length = _content.Length;
            return true;
        }
    }
}
