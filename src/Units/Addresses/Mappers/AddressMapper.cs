/*
 * Extension methods that convert an Address to an AddressEntity, an AddressPOCO to an Address or
 * an AddressEntity, and address ids to patient link rows. A null single input gives null, while a
 * null or empty collection gives a new empty list. Collection methods map element by element, so
 * an element that maps to null stays in the list as null.
 */
using System.Collections.Generic;
using System.Linq;
using welbeTra.Core.Units.Addresses.Entities;
using welbeTra.Core.Units.Addresses.Models;

namespace welbeTra.Core.Units.Addresses.Mappers
{
    public static class AddressMapper
    {
        public static AddressEntity ToEntity(this Address address)
        {
            if (address == null)
                return null;

            return new AddressEntity
            {
                Id = address.Id,
                BuildingName = address.BuildingName,
                BuildingNumber = address.BuildingNumber,
                Comment = address.Comment,
                Description = address.Description,
                Latitude = address.Latitude,
                Longitude = address.Longitude
            };
        }

        /// <summary>
        /// Null elements are not filtered: each one becomes a null entry in the result.
        /// </summary>
        public static List<AddressEntity> ToEntities(this IEnumerable<Address> addresses)
        {
            var entities = new List<AddressEntity>();

            if (addresses == null || !addresses.Any())
                return entities;

            entities.AddRange(addresses.Select(x => x.ToEntity()));

            return entities;
        }

        /// <summary>
        /// Only patientId is checked; a null or empty addressId is still copied into the link.
        /// </summary>
        public static PatientAddressEntity ToPatientAddress(this string addressId, string patientId)
        {
            // An empty patient id gives no link at all instead of a link without an owner.
            if (string.IsNullOrEmpty(patientId))
                return null;

            return new PatientAddressEntity
            {
                Id = System.Guid.NewGuid().ToString(),
                AddressId = addressId,
                PatientId = patientId
            };
        }

        public static List<PatientAddressEntity> ToPatientAddresses(this IEnumerable<string> addressIds, string patientId)
        {
            var entities = new List<PatientAddressEntity>();

            if (addressIds == null || !addressIds.Any())
                return entities;

            // With an empty patientId, every entry is null; for example, three ids give [null,
            // null, null], not an empty list.
            entities.AddRange(addressIds.Select(x => x.ToPatientAddress(patientId)));

            return entities;
        }

        /// <summary>
        /// Copies all seven address fields from the POCO into the transfer object.
        /// </summary>
        public static Address ToDto(this AddressPOCO address)
        {
            if (address == null)
                return null;

            return new Address
            {
                Id = address.Id,
                Latitude = address.Latitude,
                Longitude = address.Longitude,
                Description = address.Description,
                BuildingName = address.BuildingName,
                Comment = address.Comment,
                BuildingNumber = address.BuildingNumber
            };
        }

        /// <summary>
        /// Same field copy as ToEntity, but starting from an AddressPOCO instead of an Address.
        /// </summary>
        public static AddressEntity PocoToEntity(this AddressPOCO address)
        {
            if (address == null)
                return null;

            return new AddressEntity
            {
                Description = address.Description,
                Longitude = address.Longitude,
                Latitude = address.Latitude,
                Id = address.Id,
                BuildingName = address.BuildingName,
                BuildingNumber = address.BuildingNumber,
                Comment = address.Comment
            };
        }
    }
}
