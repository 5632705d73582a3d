/*
 * Converts server Doctor models into Doctors table rows field by field. ClinicIds is not carried
 * over, because DoctorClinicMapper maps clinic links separately. A null doctor gives null, and a
 * null or empty sequence gives an empty list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using welbeTra.Core.Units.Doctors.Entities;
using welbeTra.Core.Units.Doctors.Models;

namespace welbeTra.Core.Units.Doctors.Mappers
{
	public static class DoctorMapper
	{
		public static DoctorEntity ToEntity(this Doctor doctor)
		{
			if (doctor == null) return null;
			// For Birthday, a value of Unspecified kind is kept as is, while Utc becomes local
			// time. For example, midnight UTC becomes the previous evening in a zone behind UTC,
			// so the stored calendar day can shift.
			return new DoctorEntity()
			{
				Id = doctor.Id,
				Name = doctor.Name,
                LastName = doctor.LastName,
                PaternalName = doctor.PaternalName,
				Phone = doctor.Phone,
				Email = doctor.Email,
				Gender = doctor.Gender,
				Birthday = doctor.Birthday?.Kind == DateTimeKind.Unspecified ? doctor.Birthday : doctor.Birthday?.ToLocalTime(),
				Comment = doctor.Comment,
				LastUpdated = doctor.LastUpdated,
				CityId = doctor.CityId,
				IsActive = doctor.IsActive
			};
		}

		public static List<DoctorEntity> ToEntities(this IEnumerable<Doctor> doctors)
		{
			var doctorEntities = new List<DoctorEntity>();
			if (doctors == null || !doctors.Any()) return doctorEntities;

			// Null doctors map to null and are filtered out, so the result can be shorter than the
			// input.
			doctorEntities.AddRange(doctors.Select(x => x.ToEntity()).Where(x => x != null));
			return doctorEntities;
		}
	}
}
