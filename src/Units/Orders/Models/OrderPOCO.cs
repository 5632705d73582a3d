/*
 * Holds one order as a bindable row for MvvmCross views: each setter raises PropertyChanged, and
 * some also raise the derived text that depends on them. It is built either from an OrderView,
 * which is kept so patient and doctor names can be shown, or from an OrderEntity, which leaves
 * that view null so both names show "-". BarcodeString is computed once at the end of each
 * constructor from OrderType and Barcode. NeedUpdate reports whether a fresh OrderView differs in
 * any compared field, and the four commands pass the row on through messenger messages.
 */
using System;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using MvvmCross.Plugins.Messenger;
using welbeTra.Core.Common.Models.Messages;
using welbeTra.Core.Helpers;
using welbeTra.Core.Resources;
using welbeTra.Core.Units.Orders.DbViews;
using welbeTra.Core.Units.Orders.Entities;

namespace welbeTra.Core.Units.Orders.Models
{
    public class OrderPOCO : MvxNotifyPropertyChanged
    {
        /// <summary>
        /// Set only by the OrderView constructor; PatientFio and DoctorFio read names from it, and
        /// it stays null for rows built from an OrderEntity.
        /// </summary>
        private readonly OrderView _orderView;

        /// <summary>
        /// Copies the view's fields but not Price, DiscountAmount, DepartmentId or DiscountId,
        /// which stay at their defaults.
        /// </summary>
        public OrderPOCO(OrderView order)
        {
            // Stored before PatientId and DoctorId are assigned, so the PatientFio and DoctorFio
            // notifications those setters raise already see the view.
            _orderView = order;
            Id = order.Id;
            DepartmentName = order.DepartmentName;
            Status = order.Status;
            Amount = order.Amount;
            WebCode = order.WebCode;
            OrderType = order.OrderType;
            Barcode = order.Barcode;
            PatientId = order.PatientId;
            DoctorId = order.DoctorId;
            CreationDateTime = order.CreationDateTime;
            RefundType = order.RefundType;
            ExecutionDateTime = order.ExecutionDateTime;
            // Must run last, after OrderType and Barcode are set, because it reads both.
            InitBarcodeString();
        }

        /// <summary>
        /// Builds the label from a translated type name plus the barcode: for OrderType Sell and
        /// Barcode 1502 it gives the Sell text, a space and 1502; for Barcode 0 only the type text;
        /// for any other order type the text part is empty. It is not rerun when OrderType or
        /// Barcode change later.
        /// </summary>
        private void InitBarcodeString()
        {
            var orderTypeString = string.Empty;
            switch (OrderType)
            {
                case OrderTypes.Service:
                    orderTypeString = Translator.GetText("ServiceTypeString");
                    break;
                case OrderTypes.Sell:
                    orderTypeString = Translator.GetText("SellTypeString");
                    break;
                case OrderTypes.Repeat:
                    orderTypeString = Translator.GetText("OrderRepeatTypeString");
                    break;
            }

            BarcodeString = Barcode == 0 ? orderTypeString : $"{orderTypeString} {Barcode}";
        }

        /// <summary>
        /// Compares the listed display fields, but not Id or CreationDateTime, against the given
        /// view; any single difference returns true.
        /// </summary>
        public bool NeedUpdate(OrderView order)
        {
            // The exact comparison of the amounts flags any difference at all.
            return (DepartmentName != order.DepartmentName || Status != order.Status ||
                   Math.Abs(Amount - order.Amount) > 0.0 || WebCode != order.WebCode ||
                   Barcode != order.Barcode || PatientId != order.PatientId || DoctorId != order.DoctorId ||
                   RefundType != order.RefundType || OrderType != order.OrderType) || ExecutionDateTime != order.ExecutionDateTime;
        }

        /// <summary>
        /// Matches rows by Id alone, ignoring every other field; this overload takes an OrderView
        /// and does not override object.Equals.
        /// </summary>
        public bool Equals(OrderView order)
        {
            return Id == order.Id;
        }

        public double Amount
        {
            get => _amount;
            set
            {
                // AmountString is raised after the backing field changes, so a binding that reads
                // it straight away sees the new amount.
                SetProperty(ref _amount, value);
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

        /// <summary>
        /// Takes Price, DiscountAmount, DepartmentId and DiscountId from the entity but not
        /// DepartmentName, and keeps no view, so PatientFio and DoctorFio return "-" even when the
        /// ids are set.
        /// </summary>
        public OrderPOCO(OrderEntity order)
        {
            Id = order.Id;
            Status = order.Status;
            Price = order.Price;
            WebCode = order.WebCode;
            PatientId = order.PatientId;
            DoctorId = order.DoctorId;
            CreationDateTime = order.CreationDateTime;
            Amount = order.Amount;
            DiscountAmount = order.DiscountAmount;
            OrderType = order.OrderType;
            Barcode = order.Barcode;
            DepartmentId = order.DepartmentId;
            DiscountId = order.DiscountId;
            RefundType = order.RefundType;
            ExecutionDateTime = order.ExecutionDateTime;
            InitBarcodeString();
        }

        public string Id
        {
            get => _id;
            set => SetProperty(ref _id, value);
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
        /// The N format gives group separators and two decimals in the current culture, for example
        /// 1234.5 shows as 1,234.50 in English (United States).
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
        public string PatientId
        {
            get => _patientId;
            set
            {
                // Raised after the id is stored, so PatientFio is read with the new id in place.
                SetProperty(ref _patientId, value);
                RaisePropertyChanged(() => PatientFio);
            }
        }
        /// <summary>
        /// Shows "-" when there is no patient or no stored view; otherwise it reads the names
        /// from the stored view.
        /// </summary>
        public string PatientFio => string.IsNullOrEmpty(PatientId) || _orderView == null ? "-" : FullNameHelper.GetFullName(_orderView.PatientLastName, _orderView.PatientName, _orderView.PatientPaternalName);

        public string DoctorId
        {
            get => _doctorId;
            set
            {
                // As with PatientId, the id is stored before DoctorFio is raised, so the name is
                // evaluated against the new id.
                SetProperty(ref _doctorId, value);
                RaisePropertyChanged(() => DoctorFio);
            }
        }
        public string DoctorFio => string.IsNullOrEmpty(DoctorId) || _orderView == null ? "-" : FullNameHelper.GetFullName(_orderView.DoctorLastName, _orderView.DoctorName, _orderView.DoctorPaternalName);

        /// <summary>
        /// Each command is created on first read and cached in its field, so every binding gets the
        /// same instance; on execution it resolves the messenger from the Mvx container and
        /// publishes a message with this row as both arguments.
        /// </summary>
        public IMvxAsyncCommand RemoveOrderCommand => _removeOrderCommand ??
            (_removeOrderCommand = new MvxAsyncCommand(async () =>
            {
                Mvx.Resolve<IMvxMessenger>().Publish(new RemoveOrderMessage(this, this));
            }));

        public IMvxAsyncCommand RefundOrderCommand => _refundOrderCommand ??
            (_refundOrderCommand = new MvxAsyncCommand(async () =>
            {
                Mvx.Resolve<IMvxMessenger>().Publish(new RefundOrderMessage(this, this));
            }));

        public IMvxAsyncCommand RepeatOrderCommand => _repeatOrderCommand ??
            (_repeatOrderCommand = new MvxAsyncCommand(async () =>
            {
                Mvx.Resolve<IMvxMessenger>().Publish(new RepeatOrderMessage(this, this));
            }));

        public IMvxAsyncCommand PrintReceiptAgainCommand =>
            _printReceiptAgainCommand ??
            (_printReceiptAgainCommand = new MvxAsyncCommand(async () =>
            {
                Mvx.Resolve<IMvxMessenger>().Publish(new PrintReceiptAgainMessage(this, this));
            }));

        /// <summary>
        /// Backing fields, written through SetProperty, which raises PropertyChanged only when the
        /// new value differs from the old one.
        /// </summary>
        private double _amount;
        private double _discountAmount;
        private OrderRefundType _refundType;
        private OrderTypes _orderType;
        private string _departmentId;
        private string _id;
        private string _departmentName;
        private long _creationDateTime;
        private long _executionDateTime;
        private OrderStatuses _status;
        private double _price;
        private string _webCode;
        private long _barcode;
        private string _barcodeString;
        private string _discountId;
        private string _patientId;
        private string _doctorId;
        private MvxAsyncCommand _removeOrderCommand;
        private MvxAsyncCommand _refundOrderCommand;
        private MvxAsyncCommand _repeatOrderCommand;
        private MvxAsyncCommand _printReceiptAgainCommand;

        /// <summary>
        /// Raises Status without changing it, so bindings re-read and reformat it; BarcodeString,
        /// which also holds translated text, is not rebuilt here.
        /// </summary>
        public void UpdateLocale()
        {
            RaisePropertyChanged(() => Status);
        }
    }
}
