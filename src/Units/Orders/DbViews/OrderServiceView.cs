namespace welbeTra.Core.Units.Orders.DbViews
{
    /// <summary>
    /// View услуги заказа.
    /// </summary>
    public class OrderServiceView
    {
        #region Public properties

        /// <summary>
        /// Идентификатор.
        /// </summary>
        /// <value>The identifier.</value>
        public string Id 
        {
            get; 
            set; 
        }

        /// <summary>
        /// Идентификатор заказа.
        /// </summary>
        /// <value>The order identifier.</value>
        public string OrderId 
        {
            get; 
            set; 
        }

        /// <summary>
        /// Идентификатор услуги.
        /// </summary>
        /// <value>The service identifier.</value>
        public string ServiceId 
        {
            get; 
            set; 
        }

        /// <summary>
        /// Код услуги.
        /// </summary>
        /// <value>The code.</value>
        public string Code 
        {
            get; 
            set; 
        }

        /// <summary>
        /// Наименование услуги.
        /// </summary>
        /// <value>The name.</value>
        public string Name 
        {
            get; 
            set; 
        }

        /// <summary>
        /// Стоимость услуги.
        /// </summary>
        /// <value>The price.</value>
        public double Price 
        {
            // The price before any discount. Amount holds the price after the discount.
            get; 
            set; 
        }

        /// <summary>
        /// Стоимость со скидкой.
        /// </summary>
        /// <value>The amount.</value>
        public double Amount 
        {
            // Example: a price of 1000 with a discount of 150 gives an Amount of 850.
            get; 
            set; 
        }

        /// <summary>
        /// Сумма скидки.
        /// </summary>
        /// <value>The discount amount.</value>
        public double DiscountAmount 
        {
            get; 
            set; 
        }

        /// <summary>
        /// Рабочий срок выполнения услуги
        /// </summary>
        /// <value>Срок выполнения услуги</value>
        public int WorkingDays
        {
            get;
            set;
        }

        /// <summary>
        /// Флаг, сообщающий, возвращена ли услуга.
        /// </summary>
        /// <value><c>true</c> if this instance is refunded; otherwise, <c>false</c>.</value>
        public bool IsRefunded
        {
            get;
            set;
        }

        /// <summary>
        /// Идентификатор возврата.
        /// </summary>
        /// <value>The order refund identifier.</value>
        public string OrderRefundId
        {
            get;
            set;
        }

        /// <summary>
        /// Идентификатор скидки.
        /// </summary>
        /// <value>The discount identifier.</value>
        public string DiscountId
        {
            // The discount id has no matching column in OrderServiceEntity.
            get;
            set;
        }

        /// <summary>
        /// Разрешена ли скидка для услуги
        /// </summary>
        /// <value>Разрешение на скидку</value>
        public bool IsDiscountAllowed
        {
            get;
            set;
        }

        /// <summary>
        /// Код PLU.
        /// </summary>
        /// <value>The plu.</value>
        public int Plu
        {
            // PLU is an int here and is copied into the POCO by ToOrderServicePOCO.
            get;
            set;
        }

        /// <summary>
        /// Есть ли опросы
        /// </summary>
        public bool Questions
        {
            // True when the service has questionnaires. It is carried into the entity and the DTO
            // as Questions.
            get;
            set;
        }

        #endregion
    }
}
