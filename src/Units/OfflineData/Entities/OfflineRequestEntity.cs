/*
 * One stored offline server request: its header fields, JSON payload, priority, creation time and,
 * after a server refusal, the server's reply.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using welbeTra.Core.Common.Database.Models;


namespace welbeTra.Core.Units.OfflineData.Entities
{
    [Table("OfflineRequests")]
    public class OfflineRequestEntity : Entity
    {
        [Key]
        public string Id { get; set; }
        public string Type { get; set; }
        public string Version { get; set; }
        public string Command { get; set; }
        public string Data { get; set; }
        public string ServerStatus { get; set; }
        /// <summary>
        /// A value from 0 to 3, derived from Command when the row is mapped.
        /// </summary>
        public int Priority { get; set; }        
        public long Timestamp { get; set; }
    }
}
