using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace welbeTra.Core.Units.Orders.Entities
{
    /// <summary>
    /// Сущность предаборной пробирки назначения заказа.
    /// </summary>
    [Table("OrderTubes")]
    public class OrderTubeEntity
    {
        #region Public properties

        /// <summary>
        /// Primary key.
        /// </summary>
        /// <value><see cref="OrderTubeEntity.Id"/></value>
        [Key]
        public string Id { get; set; }

        /// <summary>
        /// Идентификатор заказа.
        /// </summary>
        /// <value><see cref="OrderTubeEntity.OrderId"/></value>
        public string OrderId { get; set; }

        /// <summary>
        /// Серверный идентификатор пробирки.
        /// </summary>
        /// <value><see cref="OrderTubeEntity.ExtId"/></value>
        public int ExtId { get; set; }

        /// <summary>
        /// Наименование пробирки.
        /// </summary>
        /// <value><see cref="OrderTubeEntity.Name"/></value>
        public string Name { get; set; }

        /// <summary>
        /// Цвет контейнера для пробирки.
        /// </summary>
        /// <value><see cref="OrderTubeEntity.Color"/></value>
        public string Color { get; set; }

        /// <summary>
        /// Количество необходимых пробирки.
        /// </summary>
        /// <value><see cref="OrderTubeEntity.Quantity"/></value>
        public int Quantity { get; set; }

        #endregion
    }
}
