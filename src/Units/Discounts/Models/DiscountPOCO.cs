/*
 * Bindable copy of a discount row that raises change notifications through MvvmCross SetProperty
 * when a property gets a new value. It is built from a DiscountView and matched to later views by
 * Id through Equals. NeedUpdate then tells whether any shown field differs from the newer view.
 */
using System;
using MvvmCross.Core.ViewModels;
using welbeTra.Core.Units.Discounts.DbViews;
using welbeTra.Core.Units.Discounts.Enums;

namespace welbeTra.Core.Units.Discounts.Models
{
    public class DiscountPOCO : MvxNotifyPropertyChanged
    {
        private string _id;
        private string _name;
        private DiscountTypeEnum _type;
        private DateTime? _dateStart;
        private DateTime? _dateEnd;

        public DiscountPOCO(DiscountView discount)
        {
            Id = discount.Id;
            Name = discount.Name;
            Type = discount.Type;
            DateStart = discount.DateStart;
            DateEnd = discount.DateEnd;
        }

        /// <summary>
        /// This overloads object.Equals and does not override it. Only Id is compared, and a null
        /// argument throws on the member access.
        /// </summary>
        public bool Equals(DiscountView discount) => Id == discount.Id;

        /// <summary>
        /// Compares every shown field except Id, so callers pair it with Equals. Two null dates
        /// count as equal, and a null date differs from any set date.
        /// </summary>
        public bool NeedUpdate(DiscountView discount) => Name != discount.Name ||
                                                         Type != discount.Type ||
                                                         DateStart != discount.DateStart ||
                                                         DateEnd != discount.DateEnd;

        #region Props

        public string Id
        {
            get => _id;
            set => SetProperty(ref _id, value, "Id");
        }

        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value, "Name");
        }

        public DiscountTypeEnum Type
        {
            get => _type;
            set => SetProperty(ref _type, value, "Type");
        }

        public DateTime? DateStart
        {
            get => _dateStart;
            set => SetProperty(ref _dateStart, value, "DateStart");
        }

        public DateTime? DateEnd
        {
            get => _dateEnd;
            set => SetProperty(ref _dateEnd, value, "DateEnd");
        }

        #endregion
    }
}
