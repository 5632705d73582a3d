/*
 * Bindable, change-notifying copy of a MoneyTransferView, ordered by MoneyTransferComparer on
 * Date. The copying constructor takes every field, names included. Equals matches on Id alone, and
 * NeedUpdate reports whether any server-side field differs from a given view.
 */
namespace welbeTra.Core.Units.Financial.Models
{
    using System;
    using Enums;
    using MvvmCross.Core.ViewModels;

    public class MoneyTransferPOCO : MvxNotifyPropertyChanged
    {
        /// <summary>
        /// Leaves every field at its default: null strings, zero Date, Amount and Updated, and the
        /// enum's zero value.
        /// </summary>
        public MoneyTransferPOCO()
        {
        }

        /// <summary>
        /// The view must be non-null; unlike MoneyTransferView's constructor there is no null
        /// check, so a null argument fails on the first member access.
        /// </summary>
        public MoneyTransferPOCO(MoneyTransferView moneyTransfer)
        {
            _moneyTransfer = moneyTransfer;
            // Each assignment goes through the property setter, so each one raises a change
            // notification while the object is built.
            Id = moneyTransfer.Id;
            CreatorId = moneyTransfer.CreatorId;
            Date = moneyTransfer.Date;
            Type = moneyTransfer.Type;
            ArticleId = moneyTransfer.ArticleId;
            CashboxSender = moneyTransfer.CashboxSender;
            CashboxReceiver = moneyTransfer.CashboxReceiver;
            Amount = moneyTransfer.Amount;
            Comment = moneyTransfer.Comment;
            Updated = moneyTransfer.Updated;
            ResponsibleId = moneyTransfer.ResponsibleId;
            ResponsibleName = moneyTransfer.ResponsibleName;
            ArticleName = moneyTransfer.ArticleName;
            CreatorName = moneyTransfer.CreatorName;
            CashboxReceiverName = moneyTransfer.CashboxReceiverName;
            CashboxSenderName = moneyTransfer.CashboxSenderName;
        }

        private readonly MoneyTransferView _moneyTransfer;

        private string _id;
        private string _creatorId;
        private long _date;
        private MoneyTransferTypeEnum _type;
        private string _articleId;
        private string _cashboxSender;
        private string _cashboxReceiver;
        private double _amount;
        private string _comment;
        private long _updated;
        private string _responsibleId;
        private string _responsibleName;
        private string _creatorName;
        private string _articleName;
        private string _cashboxSenderName;
        private string _cashboxReceiverName;

        public string Id
        {
            get => _id;
            set => this.SetProperty(ref _id, value);
        }

        public string CreatorId
        {
            get => _creatorId;
            set => this.SetProperty(ref _creatorId, value);
        }

        /// <summary>
        /// Sort key for MoneyTransferComparer, which puts larger values first.
        /// </summary>
        public long Date
        {
            get => _date;
            set => this.SetProperty(ref _date, value);
        }

        public MoneyTransferTypeEnum Type
        {
            get => _type;
            set => this.SetProperty(ref _type, value);
        }

        public string ArticleId
        {
            get => _articleId;
            set => this.SetProperty(ref _articleId, value);
        }

        public string CashboxSender
        {
            get => _cashboxSender;
            set => this.SetProperty(ref _cashboxSender, value);
        }

        public string CashboxReceiver
        {
            get => _cashboxReceiver;
            set => this.SetProperty(ref _cashboxReceiver, value);
        }

        public double Amount
        {
            get => _amount;
            set => this.SetProperty(ref _amount, value);
        }

        public string Comment
        {
            get => _comment;
            set => this.SetProperty(ref _comment, value);
        }

        public long Updated
        {
            get => _updated;
            set => this.SetProperty(ref _updated, value);
        }

        public string ResponsibleId
        { 
            get => _responsibleId;
            set => this.SetProperty(ref _responsibleId, value);
        }

        public string ResponsibleName
        { 
            get => _responsibleName;
            set => this.SetProperty(ref _responsibleName, value);
        }

        public string CreatorName
        {
            get => _creatorName;
            set => this.SetProperty(ref _creatorName, value);
        }

        public string ArticleName
        {
            get => _articleName;
            set => this.SetProperty(ref _articleName, value);
        }
 
        public string CashboxSenderName
        {
            get => _cashboxSenderName;
            set => this.SetProperty(ref _cashboxSenderName, value);
        }
        
        public string CashboxReceiverName
        {
            get => _cashboxReceiverName; 
            set => this.SetProperty(ref _cashboxReceiverName, value);
        }

        /// <summary>
        /// An overload taking a view, not an override of object.Equals, so collections and default
        /// equality don't use it; identity is Id alone, and the argument must be non-null.
        /// </summary>
        public bool Equals(MoneyTransferView moneyTransfer)
        {
            return Id == moneyTransfer.Id;
        }

        /// <summary>
        /// True when any stored server field differs from the view; Id and the five name properties
        /// are not compared, so a change that only renames an article, cashbox or person returns
        /// false.
        /// </summary>
        public bool NeedUpdate(MoneyTransferView moneyTransfer)
        {
            // Amount counts as changed on any nonzero difference: 10.00 against 10.01 gives 0.01 >
            // 0, and so true. Strings are compared by value with ==.
            return CreatorId != moneyTransfer.CreatorId || Date != moneyTransfer.Date || Type != moneyTransfer.Type ||
                   ArticleId != moneyTransfer.ArticleId || CashboxSender != moneyTransfer.CashboxSender ||
                   CashboxReceiver != moneyTransfer.CashboxReceiver || Math.Abs(Amount - moneyTransfer.Amount) > 0 ||
                   Comment != moneyTransfer.Comment || Updated != moneyTransfer.Updated || ResponsibleId != moneyTransfer.ResponsibleId;
        }
    }
}
