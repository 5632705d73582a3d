/*
 * Wraps one order callout view row as a bindable item for a ranged collection. Init copies the
 * row's fields into change-notifying properties, keeps the row for the patient and doctor name
 * parts, and builds the barcode label. NeedUpdate and Equals let the collection match an incoming
 * row by Id and decide whether its displayed values changed. Amount, PatientId and DoctorId
 * setters also raise change notices for the text properties derived from them.
 */
using welbeTra.Core.Common.Models;
using welbeTra.Core.Helpers;
using welbeTra.Core.Resources;
using welbeTra.Core.Units.Orders.DbViews;

namespace welbeTra.Core.Units.Orders.Models
{
    public class OrderCalloutPOCO : RangedCollectionPOCO<OrderCalloutView>
    {
        public override string      Id { get ; set; }
        /// <summary>
        /// Row passed to the last Init; PatientFio and DoctorFio read name parts from it rather
        /// than from the properties below.
        /// </summary>
        private OrderCalloutView    _orderView;
        private double              _amount;
        private double              _discountAmount;
        private OrderRefundType     _refundType;
        private OrderTypes          _orderType;
        private string              _departmentId;
        private string              _departmentName;
        private long                _creationDateTime;
        private long                _executionDateTime;
        private OrderStatuses       _status;
        private double              _price;
        private string              _webCode;
        private long                _barcode;
        private string              _barcodeString;
        private string              _discountId;
        private string              _calloutId;
        private string              _patientId;
        private string              _doctorId;

        /// <summary>
        /// Stores the row before setting any property, because the PatientId and DoctorId setters
        /// raise notices for the name properties, which read _orderView.
        /// </summary>
        public override void Init(OrderCalloutView order)
        {
            _orderView                  = order;
            Id                          = order.Id;
            DepartmentName              = order.DepartmentName;
            Status                      = order.Status;
            Amount                      = order.Amount;
            WebCode                     = order.WebCode;
            OrderType                   = order.OrderType;
            Barcode                     = order.Barcode;
            PatientId                   = order.PatientId;
            DoctorId                    = order.DoctorId;
            CreationDateTime            = order.CreationDateTime;
            RefundType                  = order.RefundType;
            ExecutionDateTime           = order.ExecutionDateTime;
            CalloutId                   = order.CalloutId;

            // Must run after OrderType and Barcode are assigned, since the label is built from
            // both.
            InitBarcodeString();
        }

        /// <summary>
        /// True when any compared display field differs, or when ExecutionDateTime differs. Amount
        /// counts as changed on any nonzero difference, e.g. 100.0 vs 100.01. CreationDateTime and
        /// CalloutId are not compared, so a change only there returns false.
        /// </summary>
        public override bool NeedUpdate(OrderCalloutView order)
        {
            return !(DepartmentName == order.DepartmentName && Status == order.Status &&
                   !(System.Math.Abs(Amount - order.Amount) > 0) && WebCode == order.WebCode && Barcode == order.Barcode && 
                   PatientId == order.PatientId && DoctorId == order.DoctorId && RefundType == order.RefundType
                   && OrderType == order.OrderType) || ExecutionDateTime != order.ExecutionDateTime;
        }

        /// <summary>
        /// Identity is the Id alone; two rows with the same Id match even if every other field
        /// differs.
        /// </summary>
        public override bool Equals(OrderCalloutView order)
        {
            return Id == order.Id;
        }

        /// <summary>
        /// Only Init calls this, so later OrderType or Barcode assignments leave BarcodeString as
        /// it was, still in the language active at Init.
        /// </summary>
        private void InitBarcodeString()
        {
            string orderType;
            switch (OrderType)
            {
                case OrderTypes.Service:
                    orderType = Translator.GetText("ServiceTypeString");
                    break;
                case OrderTypes.Sell:
                    orderType = Translator.GetText("SellTypeString");
                    break;
                case OrderTypes.Repeat:
                    orderType = Translator.GetText("OrderRepeatTypeString");
                    break;
                default:
                    orderType = string.Empty;
                    break;
            }
            // A zero barcode shows only the type label. Otherwise the label and number are joined
            // by a space, e.g. Sell with 12345 gives the translated Sell text, a space, then
            // 12345. An unmatched type gives " 12345" with a leading space.
            BarcodeString = Barcode == 0 ? orderType : $"{orderType} {Barcode}";
        }

        public double Amount
        {
            get => _amount;
            set
            {
                SetProperty(ref _amount, value);
                // AmountString is derived from Amount and has no setter of its own, so bindings
                // learn of its change only from this notice.
                RaisePropertyChanged(() => AmountString);
            }
        }
        public double DiscountAmount
        {
            get => _discountAmount;
            set => SetProperty(ref _discountAmount, value);
        }
        public OrderRefundType RefundType
        {
            get => _refundType;
            set => SetProperty(ref _refundType, value);
        }
        public OrderTypes OrderType
        {
            get => _orderType;
            set => SetProperty(ref _orderType, value);
        }
        public string DepartmentId
        {
            get => _departmentId;
            set => SetProperty(ref _departmentId, value);
        }
        public string DepartmentName
        {
            get => _departmentName;
            set => SetProperty(ref _departmentName, value);
        }
        public long CreationDateTime
        {
            get => _creationDateTime;
            set => SetProperty(ref _creationDateTime, value);
        }
        public long ExecutionDateTime
        {
            get => _executionDateTime;
            set => SetProperty(ref _executionDateTime, value);
        }
        public OrderStatuses Status
        {
            get => _status;
            set => SetProperty(ref _status, value);
        }
        /// <summary>
        /// The "N" format uses the current culture's group separators and two decimals, e.g. 1234.5
        /// becomes "1,234.50" under en-US.
        /// </summary>
        public string AmountString => $"{Amount:N}";

        public double Price
        {
            get => _price;
            set
            {
                RaisePropertyChanged(() => AmountString);
                SetProperty(ref _price, value);
            }
        }
        public string WebCode
        {
            get => _webCode;
            set => SetProperty(ref _webCode, value);
        }
        public long Barcode
        {
            get => _barcode;
            set => SetProperty(ref _barcode, value);
        }
        public string BarcodeString
        {
            get => _barcodeString;
            set => SetProperty(ref _barcodeString, value);
        }
        public string DiscountId
        {
            get => _discountId;
            set => SetProperty(ref _discountId, value);
        }
        public string CalloutId
        {
            get => _calloutId;
            set => SetProperty(ref _calloutId, value);
        }
        public string PatientId
        {
            get => _patientId;
            set
            {
                SetProperty(ref _patientId, value);
                RaisePropertyChanged(() => PatientFio);
            }
        }

        /// <summary>
        /// Shows "-" when PatientId is null or empty. Otherwise it formats the name parts stored on
        /// the row from the last Init.
        /// </summary>
        public string PatientFio => string.IsNullOrEmpty(PatientId) ? "-" : FullNameHelper.GetFullName(_orderView.PatientLastName, _orderView.PatientName,
            _orderView.PatientPaternalName); 
        public string DoctorId
        {
            get => _doctorId;
            set
            {
                SetProperty(ref _doctorId, value);
                RaisePropertyChanged(() => DoctorFio);
            }
        }

        /// <summary>
        /// Same rule as PatientFio, using the doctor name parts from the stored row.
        /// </summary>
        public string DoctorFio => string.IsNullOrEmpty(DoctorId) ? "-" : FullNameHelper.GetFullName(_orderView.DoctorLastName, _orderView.DoctorName, _orderView.DoctorPaternalName);

        /// <summary>
        /// Raising a Status notice lets bound views redraw the status text in the new language. The
        /// stored value itself does not change.
        /// </summary>
        public void UpdateLocale()
        {
            RaisePropertyChanged(() => Status);
        }
    }
}
