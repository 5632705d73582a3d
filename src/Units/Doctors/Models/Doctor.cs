/*
 * Represents a doctor as exchanged with the server as JSON, with snake_case names mapped through
 * JsonProperty. One model carries both the doctor fields and its clinic ids. DoctorMapper turns
 * the fields into a DoctorEntity, and DoctorClinicMapper turns ClinicIds into link rows.
 * LastUpdated, read from "updated", is the stamp DoctorsSyncService uses to page through changes.
 */
using System;
using System.Collections.Generic;
using welbeTra.Core.Common.Enums;
using welbeTra.Core.Units.OfflineData.Models;
using Newtonsoft.Json;

namespace welbeTra.Core.Units.Doctors.Models
{
	public class Doctor : IOfflineObject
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
        /// A Utc value is converted to local time when stored, while an Unspecified value is kept
        /// as is.
        /// </summary>
        [JsonProperty(PropertyName = "birthday")]
        public DateTime? Birthday { get; set; }

        [JsonProperty(PropertyName = "comment")]
        public string Comment { get; set; }

        [JsonProperty(PropertyName = "clinic_ids")]
        public List<string> ClinicIds { get; set; }

        [JsonProperty(PropertyName = "city_id")]
        public string CityId { get; set; }

        [JsonProperty(PropertyName = "is_active")]
        public bool IsActive { get; set; }

        [JsonProperty(PropertyName = "updated")]
        public long LastUpdated { get; set; }
    }
}
