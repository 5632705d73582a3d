using System.Collections.Generic;
using System.Linq;
using welbeTra.Core.Units.Orders.Entities;
using welbeTra.Core.Units.Orders.Models;

namespace welbeTra.Core.Units.Orders.Mappers
{
    /// <summary>
    /// Преобразователь данных пробирки назначения заказа.
    /// </summary>
    public static class OrderTubesMapper
    {
        #region Public methods

        /// <summary>
        /// Преобразует DTO в сущность базы данных.
        /// </summary>
        /// <returns>
        /// Сущность базы данных.
        /// </returns>
        /// <param name="tube">DTO-объект.</param>
        /// <param name="orderId">Идентификатор заказа.</param>
        public static OrderTubeEntity ToEntity(this PreanalyticTube tube, string orderId)
        {
            // OrderId comes from the argument, not from the tube, because a tube received from the
            // server carries no order link.
            return tube == null ? null : new OrderTubeEntity
            {
                Id = tube.Id,
                OrderId = orderId,
                ExtId = tube.ExtId,
                Color = tube.Color,
                Name = tube.Name,
                Quantity = tube.Quantity
            };
        }

        /// <summary>
        /// Преобразует DTO-набор в набор сущностей базы данных.
        /// </summary>
        /// <returns>
        /// Набор сущностей базы данных.
        /// </returns>
        /// <param name="tubes">DTO-набор.</param>
        /// <param name="orderId">Идентификатор заказа.</param>
        public static List<OrderTubeEntity> ToEntities(this IEnumerable<PreanalyticTube> tubes, string orderId)
        {
            // The same orderId is stamped on every tube in the set.
            var entities = new List<OrderTubeEntity>();
            if (tubes == null || !tubes.Any())
                return entities;
            // Null tubes are dropped, so the list holds only real rows tied to orderId.
            entities.AddRange(tubes.Select(x => x.ToEntity(orderId)).Where(x => x != null));
            return entities;
        }

        /// <summary>
        /// Преобразует сущность базы данных в модель.
        /// </summary>
        /// <returns>
        /// Модель.
        /// </returns>
        /// <param name="tube">Сущность базы данных.</param>
        public static PreanalyticTube ToModel(this OrderTubeEntity tube)
        {
            // OrderId is not part of the model and is dropped here. Returning the model to storage
            // needs the id passed again to ToEntity.
            return tube == null ? null : new PreanalyticTube
            {
                Id = tube.Id,
                ExtId = tube.ExtId,
                Color = tube.Color,
                Name = tube.Name,
                Quantity = tube.Quantity
            };
        }

        /// <summary>
        /// Преобразует набор сущностей базы данных в набор моделей.
        /// </summary>
        /// <returns>
        /// Набор моделей.
        /// </returns>
        /// <param name="tubes">Набор сущностей базы данных.</param>
        public static List<PreanalyticTube> ToModels(this IEnumerable<OrderTubeEntity> tubes)
        {
            var models = new List<PreanalyticTube>();
            // A null or empty input gives an empty list, never null.
            if (tubes == null || !tubes.Any())
                return models;
            // Null entities are skipped, so the model list can be shorter than the input.
            models.AddRange(tubes.Select(x => x.ToModel()).Where(x => x != null));
            return models;
        }
        
        #endregion
    }
}
