using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using welbeTra.Core.Common.Database.Models;

namespace welbeTra.Core.Units.Orders.Entities
{
    /// <summary>
    /// Сущность услуги заказа.
    /// </summary>
    [Table("OrderService")]
    public class OrderServiceEntity : Entity
    {
        #region Public properties

        /// <summary>
        /// Primary key.
        /// </summary>
        /// <value><see cref="OrderServiceEntity.Id"/></value>
        [Key]
        public string Id { get; set; }

        /// <summary>
        /// Идентификатор заказа.
        /// </summary>
        /// <value><see cref="OrderServiceEntity.OrderId"/></value>
        public string OrderId { get; set; }

        /// <summary>
        /// Идентификатор текущей услуги.
        /// </summary>
        /// <value><see cref="OrderServiceEntity.ServiceId"/></value>
        public string ServiceId { get; set; }

        /// <summary>
        /// Стоимость услуги (на момент заказа).
        /// </summary>
        /// <value><see cref="OrderServiceEntity.Price"/></value>
        public double Price { get; set; }

        /// <summary>
        /// Стоимость услуги с учетом скидки.
        /// </summary>
        /// <value><see cref="OrderServiceEntity.Amount"/></value>
        public double Amount { get; set; }

        /// <summary>
        /// Сумма скидки на услугу.
        /// </summary>
        /// <value><see cref="OrderServiceEntity.DiscountAmount"/></value>
        public double DiscountAmount { get; set; }

        /// <summary>
        /// Флаг, сообщающий, было ли возвращено средств за эту услугу.
        /// </summary>
        /// <value><see cref="OrderServiceEntity.IsRefunded"/></value>
        public bool IsRefunded { get; set; }

        /// <summary>
        /// Идентификатор возврата, по которому и был совершен возврат за услугу. 
        /// </summary>
        /// <value><see cref="OrderServiceEntity.OrderRefundId"/></value>
        public string OrderRefundId { get; set; }
        
        /// <summary>
        /// Разрешена ли скидка на услугу.
        /// </summary>
        /// <value><c>true</c> if this instance is discount allowed; otherwise, <c>false</c>.</value>
        public bool IsDiscountAllowed { get; set; }

        /// <summary>
        /// Срок выполнения услуги для заказа.
        /// </summary>
        /// <value><see cref="OrderServiceEntity.WorkingDays"/></value>
        public int WorkingDays { get; set; }
        
        /// <summary>
        /// Есть ли опросы у услуги.
        /// </summary>
        /// <value><c>true</c> if questions; otherwise, <c>false</c>.</value>
        public bool Questions { get; set; }

        #endregion
    }
}
