using System.Collections.Generic;
using System.Linq;
using welbeTra.Core.Units.Orders.Entities;
using welbeTra.Core.Units.Orders.Models;
using welbeTra.Core.Units.Services.DbViews;

namespace welbeTra.Core.Units.Orders.Mappers
{
    /// <summary>
    /// Преобразователь данных услуги заказа.
    /// </summary>
    public static class OrderServiceMapper
    {
        #region Public methods

        /// <summary>
        /// Преобразует DTO в сущность базы данных.
        /// </summary>
        /// <returns>
        /// Сущность базы данных.
        /// </returns>
        /// <param name="orderService">Объект сервиса заказа.</param>
        public static OrderServiceEntity ToEntity(this OrderService orderService)
        {
            // Returns null for a null input so that the collection overloads can drop it. Every
            // persisted field is copied one to one, and no value is recomputed.
            return orderService == null ? null : new OrderServiceEntity
            {
                OrderId = orderService.OrderId,
                Amount = orderService.Amount,
                DiscountAmount = orderService.DiscountAmount,
                Id = orderService.Id,
                IsDiscountAllowed = orderService.IsDiscountAllowed,
                IsRefunded = orderService.IsRefunded,
                OrderRefundId = orderService.OrderRefundId,
                Price = orderService.Price,
                ServiceId = orderService.ServiceId,
                WorkingDays = orderService.WorkingDays,
                Questions = orderService.Questions
            };
        }

        /// <summary>
        /// Преобразует DTO-набор в набор сущностей базы данных.
        /// </summary>
        /// <returns>
        /// Набор сущностей базы данных.
        /// </returns>
        /// <param name="orderServices">DTO-набор.</param>
        public static List<OrderServiceEntity> ToEntities(this IEnumerable<OrderService> orderServices)
        {
            // A fresh list is always returned, never null. Callers can add to it or iterate it
            // without checking.
            var entities = new List<OrderServiceEntity>();
            // A null or empty input returns the empty list and skips the projection.
            if (orderServices == null || !orderServices.Any())
                return entities;
            // Items that map to null, meaning null source items, are filtered out. The result can
            // therefore be shorter than the input.
            entities.AddRange(orderServices.Select(x => x.ToEntity()).Where(x => x != null));
            return entities;
        }
        
        /// <summary>
        /// Преобразует POCO в сущность базы данных.
        /// </summary>
        /// <returns>
        /// Сущность базы данных.
        /// </returns>
        /// <param name="orderService">Объект сервиса заказа.</param>
        public static OrderServiceEntity ToEntity(this OrderServicePOCO orderService)
        {
            // Mirrors the DTO overload field for field. Display-only POCO data such as code and
            // name has no column in the entity and is not carried over.
            return orderService == null ? null : new OrderServiceEntity
            {
                Id = orderService.Id,
                OrderId = orderService.OrderId,
                ServiceId = orderService.ServiceId,
                IsDiscountAllowed = orderService.IsDiscountAllowed, 
                IsRefunded = orderService.IsRefunded, 
                Amount = orderService.Amount, 
                DiscountAmount = orderService.DiscountAmount, 
                Price = orderService.Price, 
                WorkingDays = orderService.WorkingDays, 
                OrderRefundId = orderService.OrderRefundId, 
                Questions = orderService.Questions
            };
        }

        /// <summary>
        /// Преобразует POCO-набор в набор сущностей базы данных.
        /// </summary>
        /// <returns>
        /// Набор сущностей базы данных.
        /// </returns>
        /// <param name="orderServices">POCO-набор.</param>
        public static List<OrderServiceEntity> ToEntities(this IEnumerable<OrderServicePOCO> orderServices)
        {
            var entities = new List<OrderServiceEntity>();
            // A null or empty input gives an empty list rather than null.
            if (orderServices == null || !orderServices.Any())
                return entities;
            // Null POCOs are dropped. For example, three inputs with one null give two entities.
            entities.AddRange(orderServices.Select(x => x.ToEntity()).Where(x => x != null));
            return entities;
        }

        /// <summary>
        /// Преобразует View в POCO-объект.
        /// </summary>
        /// <returns>
        /// POCO-объект.
        /// </returns>
        /// <param name="service">View-объект.</param>
        public static OrderServicePOCO ToOrderServicePOCO(this DepartmentOrderServiceView service)
        {
            // Yields null when the view is null or its Id is null. Only catalog fields are copied,
            // so Id, OrderId, Amount, DiscountAmount, IsRefunded and OrderRefundId keep their
            // default values on the new POCO.
            return service?.Id == null ? null : new OrderServicePOCO
            {
                ServiceId = service.ServiceId, 
                Code = service.Code, 
                Price = service.Price, 
                IsDiscountAllowed = service.IsDiscountAllowed, 
                WorkingDays = service.WorkingDays, 
                Name = service.Name, 
                Plu = service.Plu, 
                Questions = service.Questions
            };
        }

        /// <summary>
        /// Преобразует POCO-объект в DTO.
        /// </summary>
        /// <returns>
        /// Объект DTO.
        /// </returns>
        /// <param name="service">POCO-объект.</param>
        public static OrderService PocoToDto(this OrderServicePOCO service)
        {
            // Null in, null out. Only fields that exist on the DTO are copied; code, name and PLU
            // stay on the POCO.
            return service == null ? null : new OrderService
            {
                Id = service.Id, 
                Amount = service.Amount, 
                DiscountAmount = service.DiscountAmount, 
                IsDiscountAllowed = service.IsDiscountAllowed, 
                IsRefunded = service.IsRefunded, 
                OrderId = service.OrderId, 
                OrderRefundId = service.OrderRefundId, 
                Price = service.Price, 
                ServiceId = service.ServiceId, 
                WorkingDays = service.WorkingDays, 
                Questions = service.Questions
            };
        }

        /// <summary>
        /// Преобразует набор POCO в набор DTO.
        /// </summary>
        /// <returns>
        /// Набор объеков DTO.
        /// </returns>
        /// <param name="services">Набор POCO-объектов.</param>
        public static List<OrderService> PocosToDtos(this IEnumerable<OrderServicePOCO> services)
        {
            var orderServices = new List<OrderService>();
            // A null or empty input returns an empty list, never null.
            if (services == null || !services.Any())
                return orderServices;
            // Items map one to one with no null filter. The output count always equals the input
            // count, and a null item yields a null entry.
            orderServices.AddRange(services.Select(x => x.PocoToDto()));
            return orderServices;
        }

        #endregion
    }
}
