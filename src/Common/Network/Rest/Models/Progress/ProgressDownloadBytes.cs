/*
 * Read-only snapshot of a file download's progress. Its percentages are derived from the received
 * and total byte counts.
 */
using System;

namespace welbeTra.Core.Common.Network.Rest.Models.Progress
{
    public class ProgressDownloadBytes
    {
        public ProgressDownloadBytes(string fileName, long bytesReceived, long totalBytes)
        {
            Filename = fileName;
            BytesReceived = bytesReceived;
            TotalBytes = totalBytes;
        }

        public long TotalBytes { get; private set; }

        public long BytesReceived { get; private set; }

        public int PercentComplete
        {
            // Float division, then truncation to int: 1 of 3 bytes gives 33.33…, which becomes 33.
            get { return (int)(((float)BytesReceived / (float)TotalBytes) * 100); }
        }

        public double PercentCompleteInFloat
        {
            get { return ((double)BytesReceived / (double)TotalBytes) * 100; }
        }

        public string Filename { get; private set; }

        /// <summary>
        /// True only when the two counts match exactly, and that includes 0 of 0.
        /// </summary>
        public bool IsFinished
        {
            get { return BytesReceived == TotalBytes; }
        }
    }
}
