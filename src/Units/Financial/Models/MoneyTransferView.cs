/*
 * Bindable, change-notifying form of a MoneyTransfer, used for the items of the displayed list.
 * The constructor copies the record's server fields, including creator and responsible names, but
 * leaves ArticleName and the two cashbox names null. MoneyTransferListPOCO.SetNames fills those
 * from the loaded articles and cashboxes, and MoneyTransferPOCO copies everything from a view.
 */
namespace welbeTra.Core.Units.Financial.Models
{
    using Enums;
    using MvvmCross.Core.ViewModels;

    public class MoneyTransferView : MvxNotifyPropertyChanged
    {
        private MoneyTransfer _moneyTransfer;

        /// <summary>
        /// A null record is accepted: the reference is stored and every property keeps its default,
        /// so the view has a null Id and null strings, zero Date and Amount, and the enum's zero
        /// value.
        /// </summary>
        public MoneyTransferView(MoneyTransfer moneyTransfer)
        {
            _moneyTransfer = moneyTransfer;
            if(moneyTransfer == null)
                return;

            // Values go through the property setters, so each copied field raises a change
            // notification.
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
            CreatorName = moneyTransfer.CreatorName;
            ResponsibleName = moneyTransfer.ResponsibleName;
        }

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
        /// Copied unchanged from the record's long "date" value; no conversion to DateTime happens
        /// here.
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

        /// <summary>
        /// Holds a cashbox id, not a name; the readable name goes to CashboxSenderName.
        /// </summary>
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

        /// <summary>
        /// Not set by the constructor; SetNames writes it from the MoneyArticle whose Id equals
        /// ArticleId, or null when none matches.
        /// </summary>
        public string ArticleName
        { 
            get => _articleName;
            set => this.SetProperty(ref _articleName, value);
        }
 
        /// <summary>
        /// Filled by SetNames from the Cashbox whose Id equals CashboxSender; it stays null when
        /// the cashbox list is missing or has no match.
        /// </summary>
        public string CashboxSenderName
        {
            get => _cashboxSenderName; 
            set => this.SetProperty(ref _cashboxSenderName, value);
        }
        
        /// <summary>
        /// Same lookup as CashboxSenderName, keyed on CashboxReceiver.
        /// </summary>
        public string CashboxReceiverName
        {
            get => _cashboxReceiverName; 
            set => this.SetProperty(ref _cashboxReceiverName, value);
        }
    }
}
