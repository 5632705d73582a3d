 /*
  * Converts service data between its shapes. A Service model becomes a ServiceEntity for local
  * storage, and database views or API responses become Service models again. It also copies
  * timestamp fields and folio ranges field by field. Every method is static and keeps no state,
  * building a new object on each call, and department service infos are mapped through
  * DepartmentServiceInfoMapper.
  */
 using welbeTra.Core.Extensions;
using welbeTra.Core.Units.Diagnostics.DTO;
using welbeTra.Core.Units.Diagnostics.Entities;
using welbeTra.Core.Units.Diagnostics.Models;
using welbeTra.Core.Units.Jobs.Enums;
using welbeTra.Core.Units.Jobs.Models;
using welbeTra.Core.Units.Services.DbViews;
using welbeTra.Core.Units.Services.DTO;
using welbeTra.Core.Units.Services.Entities;
using welbeTra.Core.Units.Services.Models;
using System;
using System.Linq;

namespace welbeTra.Core.Units.Services.Mappers
{
    public class ServiceMapper
    {
        /// <summary>
        /// Flattens a model for storage. The classification enum becomes its member name through
        /// ToString, a null DefaultTime becomes the default value of its underlying type, and Price
        /// is cast to double. Department service infos are not carried onto the entity; the
        /// operation service stores them through their own service.
        /// </summary>
        public static ServiceEntity ToEntity(Service service)
        {
            var serviceEntity = new ServiceEntity
            {
                Id = service.Id,
                Classification = service.Classification.ToString(),
                CreatedAt = service.CreatedAt,
                CreatedBy = service.CreatedBy,
                Cups = service.Cups,
                DefaultTime = service.DefaultTime.GetValueOrDefault(),
                IsDeleted = service.IsDeleted,
                LastUpdatedAt = service.LastUpdatedAt,
                LastUpdatedBy = service.LastUpdatedBy,
                Name = service.Name,
                Price = (double)service.Price
            };
            return serviceEntity;
        }

        /// <summary>
        /// Reverses the classification step of ToEntity: Enum.Parse reads the stored member name
        /// back, so a string written by ToString round-trips. A name that matches no member makes
        /// Parse throw instead of falling back to a default. Department infos are projected lazily
        /// with Select, so each is mapped only when the sequence is enumerated, and a null list
        /// stays null.
        /// </summary>
        public static Service ToModel(ServiceView serviceView)
        {
            var service = new Service
            {
                Id = serviceView.Id,
                Classification = (ServiceClassificationType)Enum.Parse(typeof(ServiceClassificationType), serviceView.Classification),
                CreatedAt = serviceView.CreatedAt,
                CreatedBy = serviceView.CreatedBy,
                Cups = serviceView.Cups,
                DefaultTime = serviceView.DefaultTime,
                IsDeleted = serviceView.IsDeleted,
                LastUpdatedAt = serviceView.LastUpdatedAt,
                LastUpdatedBy = serviceView.LastUpdatedBy,
                Name = serviceView.Name,
                Price = serviceView.Price,
                DepartmentServiceInfos = serviceView.DepartmentServiceInfos?.Select(DepartmentServiceInfoMapper.ToModel)
            };
            return service;
        }

        /// <summary>
        /// Same mapping as the ServiceView overload, applied to the API response shape, with the
        /// same parsing and null rules for classification and department infos.
        /// </summary>
        public static Service ToModel(ServiceViewResponse serviceViewResponse)
        {
            var service = new Service
            {
                Id = serviceViewResponse.Id,
                Classification = (ServiceClassificationType)Enum.Parse(typeof(ServiceClassificationType), serviceViewResponse.Classification),
                CreatedAt = serviceViewResponse.CreatedAt,
                CreatedBy = serviceViewResponse.CreatedBy,
                Cups = serviceViewResponse.Cups,
                DefaultTime = serviceViewResponse.DefaultTime,
                IsDeleted = serviceViewResponse.IsDeleted,
                LastUpdatedAt = serviceViewResponse.LastUpdatedAt,
                LastUpdatedBy = serviceViewResponse.LastUpdatedBy,
                Name = serviceViewResponse.Name,
                Price = serviceViewResponse.Price,
                DepartmentServiceInfos = serviceViewResponse.DepartmentServiceInfos?.Select(DepartmentServiceInfoMapper.ToModel)
            };
            return service;
        }

        public static TimestampFields ToModel(TimestampFieldsResponse timestampFieldsResponse)
        {
            // Both timestamps are copied as they are, with no conversion between local and server
            // time.
            var timestampFields = new TimestampFields {LocalTimestamp = timestampFieldsResponse.LocalTimestamp, ServerTimestamp = timestampFieldsResponse.ServerTimestamp};
            return timestampFields;
        } 
        
        public static FolioRange ToModel(FolioRangeView folioRangeView)
        {
            // Fields are copied one by one; the prefix, bounds and current value are not checked
            // against each other here.
            var folioRange = new FolioRange();
            folioRange.Id = folioRangeView.Id;
            folioRange.Prefix = folioRangeView.Prefix;
            folioRange.InitialFolio = folioRangeView.InitialFolio;
            folioRange.FinalFolio = folioRangeView.FinalFolio;
            folioRange.CurrentValue = folioRangeView.CurrentValue;
            folioRange.Consecutive = folioRangeView.Consecutive;

            return folioRange;
        }
    }
}
