/*
 * Patient shape exchanged as JSON, with snake_case keys set by Newtonsoft attributes, and typed as
 * an IOfflineObject.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using welbeTra.Core.Units.Addresses.Models;
using welbeTra.Core.Units.OfflineData.Models;
using welbeTra.Core.Common.Enums;

namespace welbeTra.Core.Units.Patients.Models
{
    public class Patient : IOfflineObject
    {
        [JsonProperty(PropertyName = "id")]
        public string Id { get; set; }

        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "last_name")]
        public string LastName { get; set; }

        [JsonProperty(PropertyName = "paternal_name")]
        public string PaternalName { get; set; }
        
        [JsonProperty(PropertyName = "phone")]
        public string Phone { get; set; }
        
        [JsonProperty(PropertyName = "email")]
        public string Email { get; set; }
        
        [JsonProperty(PropertyName = "gender")]
        public Gender Gender { get; set; }
        
        /// <summary>
        /// Nullable; its DateTimeKind decides whether PatientMapper.ToEntity converts it to local
        /// time.
        /// </summary>
        [JsonProperty(PropertyName = "birthday")]
        public DateTime? Birthday { get; set; }

        [JsonProperty(PropertyName = "comment")]
        public string Comment { get; set; }

        /// <summary>
        /// Read from the "updated" key. PatientMapper copies it to the entity's LastUpdated, and
        /// PatientPOCO compares that value against its Updated in NeedUpdate.
        /// </summary>
        [JsonProperty(PropertyName = "updated")]
        public long LastUpdated { get; set; }
        
        /// <summary>
        /// PatientMapper.ToEntity carries neither this list nor Addresses; RelationshipMapper turns
        /// Relationship items into rows only when given an owner id.
        /// </summary>
        [JsonProperty(PropertyName = "relationships")]
        public IEnumerable<Relationship> Relationships { get; set; }
        
        [JsonProperty(PropertyName = "addresses")]
        public IEnumerable<welbeTra.Core.Units.Addresses.Models.Address> Addresses { get; set; }
    }
}
