/*
 * Builds DoctorClinics link rows, one per doctor–clinic pair, either from whole Doctor models or
 * from one doctor id plus its clinic ids. Null or empty input yields an empty list. Each row gets
 * a new GUID id, so mapping the same pairs twice produces distinct rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using welbeTra.Core.Units.Doctors.Entities;
using welbeTra.Core.Units.Doctors.Models;

namespace welbeTra.Core.Units.Doctors.Mappers
{
	public static class DoctorClinicMapper
    {
		public static List<DoctorClinicEntity> ToDoctorClinicEntities(this IEnumerable<Doctor> doctors)
		{
			var doctorClinicEntities = new List<DoctorClinicEntity>();
			if (doctors == null || !doctors.Any()) return doctorClinicEntities;

			// Flattens each doctor's ClinicIds. For example, one doctor with clinics "a" and "b"
			// and another with "c" give three rows.
			IEnumerable<DoctorClinicEntity> entities =
				doctors.SelectMany(x => x.ClinicIds.Select(y => new DoctorClinicEntity()
				{
					Id = Guid.NewGuid().ToString(),
					DoctorId = x.Id,
					ClinicId = y
				}));
			// AddRange enumerates the lazy query once, which fixes the GUIDs. Enumerating the
			// query again would generate new ones.
			doctorClinicEntities.AddRange(entities);

			return doctorClinicEntities;
		}

		public static List<DoctorClinicEntity> ToDoctorClinicEntities(this IEnumerable<string> clinicIds, string doctorId)
		{
			var doctorClinicEntities = new List<DoctorClinicEntity>();
			if (clinicIds == null || !clinicIds.Any()) return doctorClinicEntities;

			// Every row gets the same doctorId. Duplicate clinic ids are not merged and produce
			// separate rows.
			var entities = clinicIds.Select(y => new DoctorClinicEntity()
			{
				Id = Guid.NewGuid().ToString(),
				DoctorId = doctorId,
				ClinicId = y
			});
			doctorClinicEntities.AddRange(entities);

			return doctorClinicEntities;
		}
	}
}
