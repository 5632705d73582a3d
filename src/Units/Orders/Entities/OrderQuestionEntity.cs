using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace welbeTra.Core.Units.Orders.Entities
{
    /// <summary>
    /// Сущность ответа на вопрос пошагового заказа.
    /// </summary>
    [Table("OrderQuestions")]
    public class OrderQuestionEntity
    {
        #region Public properties

        /// <summary>
        /// Primary key.
        /// </summary>
        /// <value><see cref="OrderQuestionEntity.Id"/></value>
        [Key]
        public string Id { get; set; }

        /// <summary>
        /// Идентификатор заказа.
        /// </summary>
        /// <value><see cref="OrderQuestionEntity.OrderId"/></value>
        public string OrderId { get; set; }

        /// <summary>
        /// Серверный идентификатор вопроса.
        /// </summary>
        /// <value><see cref="OrderQuestionEntity.ExtId"/></value>
        public int ExtId { get; set; }

        /// <summary>
        /// Вопрос.
        /// </summary>
        /// <value><see cref="OrderQuestionEntity.Question"/></value>
        public string Question { get; set; }

        /// <summary>
        /// Ответ.
        /// </summary>
        /// <value><see cref="OrderQuestionEntity.Answer"/></value>
        public string Answer { get; set; }
        
        /// <summary>
        /// Только текст вопроса.
        /// </summary>
        /// <value><c>true</c> if info only; otherwise, <c>false</c>.</value>
        public bool InfoOnly { get; set; }

        #endregion
    }
}
