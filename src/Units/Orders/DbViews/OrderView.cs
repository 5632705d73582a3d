using welbeTra.Core.Units.Orders.Models;

namespace welbeTra.Core.Units.Orders.DbViews
{
    /// <summary>
    /// View заказа.
    /// </summary>
	public class OrderView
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
		/// Наименование лаборатории.
		/// </summary>
		/// <value>The name of the department.</value>
		public string DepartmentName 
		{
			get; 
			set; 
		}

		/// <summary>
		/// Статус заказа.
		/// </summary>
		/// <value>The status.</value>
		public OrderStatuses Status 
		{
			get; 
			set; 
		}

		/// <summary>
		/// Дата-время создания.
		/// </summary>
		/// <value>The creation date time.</value>
		public long CreationDateTime 
		{
			// Stored as a long, the same as OrderEntity.CreationDateTime.
			get; 
			set; 
		}

		/// <summary>
		/// Дата-время выполнения.
		/// </summary>
		/// <value>The execution date time.</value>
		public long ExecutionDateTime 
		{
			// This is the sort key for OrderComparer and OrderCalloutComparer.
			get; 
			set; 
		}

		/// <summary>
		/// Стоимость.
		/// </summary>
		/// <value>The amount.</value>
		public double Amount 
		{
			get; 
			set; 
		}

		/// <summary>
		/// Сетевой код.
		/// </summary>
		/// <value>The identifier.</value>
		public string WebCode 
		{
			get; 
			set; 
		}

		/// <summary>
		/// Тип заказа.
		/// </summary>
		/// <value>The type of the order.</value>
		public OrderTypes OrderType 
		{
			get; 
			set; 
		}

		/// <summary>
		/// Тип возврата.
		/// </summary>
		/// <value>The type of the refund.</value>
		public OrderRefundType RefundType 
		{
			get; 
			set; 
		}

		/// <summary>
		/// Штрих-код.
		/// </summary>
		/// <value>The barcode.</value>
		public long Barcode 
		{
			// A long, so it matches OrderEntity and UpdateOrderBarcodeData.
			get; 
			set; 
		}

        /// <summary>
        /// Идентификатор пациента.
        /// </summary>
        /// <value>The identifier.</value>
        public string PatientId 
        {
            get; 
            set; 
        }

        /// <summary>
        /// Фамилия пациента.
        /// </summary>
        /// <value>The last name.</value>
        public string PatientLastName 
        {
            get; 
            set; 
        }

        /// <summary>
        /// Имя пациента.
        /// </summary>
        /// <value>The name.</value>
        public string PatientName 
        {
            get; 
            set; 
        }

        /// <summary>
        /// Отчество пациента.
        /// </summary>
        /// <value>The paternal name.</value>
        public string PatientPaternalName 
        {
            get; 
            set; 
        }

        /// <summary>
        /// Идентификатор врача.
        /// </summary>
        /// <value>The identifier.</value>
        public string DoctorId 
        {
            get; 
            set; 
        }

        /// <summary>
        /// Фамилия врача.
        /// </summary>
        /// <value>The last name.</value>
        public string DoctorLastName 
        {
            get; 
            set; 
        }

        /// <summary>
        /// Имя врача.
        /// </summary>
        /// <value>The name.</value>
        public string DoctorName 
        {
            get; 
            set; 
        }

        /// <summary>
        /// Отчество врача.
        /// </summary>
        /// <value>The paternal name.</value>
        public string DoctorPaternalName 
        {
            get; 
            set; 
        }

        /// <summary>
        /// Идентификатор создателя.
        /// </summary>
        /// <value>The identifier.</value>
        public string CreatorId 
        {
            get; 
            set; 
        }

        /// <summary>
        /// Полное имя создателя заказа.
        /// </summary>
        /// <value>The full name.</value>
        public string CreatorFullName {
            get;
            set;
        }
        
        #endregion
    }
}
