/*
 * Adds a callout identifier to the order view; the copy constructor turns an already loaded
 * OrderView into a callout view.
 */
namespace welbeTra.Core.Units.Orders.DbViews
{
	/// <summary>
	/// View выезда.
	/// </summary>
	public class OrderCalloutView : OrderView
	{
		#region Public properties

		/// <summary>
		/// Идентификатор выезда.
		/// </summary>
		/// <value>
		/// The calllout identifier.
		/// </value>
		public string CalloutId { get; set; }

		#endregion

		#region Instance initialization

        /// <summary>
        /// Leaves every property at its default, so CalloutId and all order fields stay null or
        /// zero until set.
        /// </summary>
        public OrderCalloutView()
        {
        }

        /// <summary>
        /// Copies every OrderView field; CalloutId is not set here. A null orderView throws
        /// NullReferenceException.
        /// </summary>
        public OrderCalloutView(OrderView orderView)
        {
            // The copy lists each property by hand, so a property added to OrderView stays at its
            // default here until a matching line is added.
            Id = orderView.Id;
            DepartmentName = orderView.DepartmentName;
            Status = orderView.Status;
            CreationDateTime = orderView.CreationDateTime;
            ExecutionDateTime = orderView.ExecutionDateTime;
            Amount = orderView.Amount;
            WebCode = orderView.WebCode;
            OrderType = orderView.OrderType;
            RefundType = orderView.RefundType;
            Barcode = orderView.Barcode;
            PatientId = orderView.PatientId;
            PatientLastName = orderView.PatientLastName;
            PatientName = orderView.PatientName;
            PatientPaternalName = orderView.PatientPaternalName;
            DoctorId = orderView.DoctorId;
            DoctorLastName = orderView.DoctorLastName;
            DoctorName = orderView.DoctorName;
            DoctorPaternalName = orderView.DoctorPaternalName;
            // The creator keeps one ready full name, while patient and doctor names are copied as
            // separate parts.
            CreatorId = orderView.CreatorId;
            CreatorFullName = orderView.CreatorFullName;
        }

        #endregion
    }
}
