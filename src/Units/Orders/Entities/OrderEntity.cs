using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using welbeTra.Core.Common.Database.Models;
using welbeTra.Core.Units.Orders.Models;

namespace welbeTra.Core.Units.Orders.Entities
{
    /// <summary>
    /// Сущность заказа.
    /// </summary>
    [Table("Orders")]
    public class OrderEntity : Entity
    {
        #region Public properties

        /// <summary>
        /// Primary key.
        /// </summary>
        /// <value><see cref="OrderEntity.Id"/></value>
        [Key]
        public string Id { get; set; }

        /// <summary>
        /// Идентификатор лаборатории-исполнителя.
        /// </summary>
        /// <value><see cref="OrderEntity.DepartmentId"/></value>
        public string DepartmentId { get; set; }

        /// <summary>
        /// Идентификатор пользователя-создателя.
        /// </summary>
        /// <value><see cref="OrderEntity.CreatorId"/></value>
        public string CreatorId { get; set; }

        /// <summary>
        /// Идентификатор пользователя-ответственного.
        /// </summary>
        /// <value><see cref="OrderEntity.ResponsibleUserId"/></value>
        public string ResponsibleUserId { get; set; }

        /// <summary>
        /// Статус заказа.
        /// </summary>
        /// <value><see cref="OrderEntity.Status"/></value>
        public OrderStatuses Status { get; set; }

        /// <summary>
        /// Дата-время создания заказа.
        /// </summary>
        /// <value><see cref="OrderEntity.CreationDateTime"/></value>
        public long CreationDateTime { get; set; }

        /// <summary>
        /// Дата-время подтверждения выполнения заказа.
        /// </summary>
        /// <value><see cref="OrderEntity.ExecutionDateTime"/></value>
        public long ExecutionDateTime { get; set; }

        /// <summary>
        /// Идентификатор заказа на вебсайте.
        /// </summary>
        /// <value><see cref="OrderEntity.WebCode"/></value>
        public string WebCode { get; set; }

        /// <summary>
        /// Тип выполнения заказа.
        /// </summary>
        /// <value><see cref="OrderEntity.OrderType"/></value>
        public OrderTypes OrderType { get; set; }

        /// <summary>
        /// Идентификатор штриход-кода образца.
        /// </summary>
        /// <value><see cref="OrderEntity.Barcode"/></value>
        public long Barcode { get; set; }

        /// <summary>
        /// Идентификатор скидки.
        /// </summary>
        /// <value><see cref="OrderEntity.DiscountId"/></value>
        public string DiscountId { get; set; }

        /// <summary>
        /// Номер дисконтной карты.
        /// </summary>
        /// <value><see cref="OrderEntity.DiscountNumber"/></value>
        public string DiscountNumber { get; set; }

        /// <summary>
        /// Идентификатор пациента.
        /// </summary>
        /// <value><see cref="OrderEntity.PatientId"/></value>
        public string PatientId { get; set; }

        /// <summary>
        /// Идентификатор назначившего врача.
        /// </summary>
        /// <value><see cref="OrderEntity.DoctorId"/></value>
        public string DoctorId { get; set; }

        /// <summary>
        /// Комментарий заказа.
        /// </summary>
        /// <value><see cref="OrderEntity.Comment"/></value>
        public string Comment { get; set; }

        /// <summary>
        /// Сумма скидки заказа.
        /// </summary>
        /// <value><see cref="OrderEntity.DiscountAmount"/></value>
        public double DiscountAmount { get; set; }

        /// <summary>
        /// Стоимость заказа.
        /// </summary>
        /// <value><see cref="OrderEntity.Price"/></value>
        public double Price { get; set; }

        /// <summary>
        /// Итоговая сумма заказа.
        /// </summary>
        /// <value><see cref="OrderEntity.Amount"/></value>
        public double Amount { get; set; }

        /// <summary>
        /// Срок выполнения заказа в рабочих днях.
        /// </summary>
        /// <value><see cref="OrderEntity.WorkingDays"/></value>
        public int WorkingDays { get; set; }

        /// <summary>
        /// Идентификатор платежа.
        /// </summary>
        /// <value><see cref="OrderEntity.PaymentId"/></value>
        public string PaymentId { get; set; }

        /// <summary>
        /// Тип воврата заказа.
        /// </summary>
        /// <value><see cref="OrderEntity.RefundType"/></value>
        public OrderRefundType RefundType { get; set; }

        /// <summary>
        /// Дата-время последнего обновления данных.
        /// </summary>
        /// <value><see cref="OrderEntity.LastUpdated"/></value>
        public long LastUpdated { get; set; }

        /// <summary>
        /// Тип вещества для тестов.
        /// </summary>
        /// <value><see cref="OrderEntity.SubstanceType"/></value>
        public SubstanceType? SubstanceType { get; set; }
        
        /// <summary>
        /// Полное имя создателя заказа
        /// </summary>
        /// <value>The full name of the created by.</value>
        public string CreatorFullName { get; set; }
        
        #endregion
    }
}
