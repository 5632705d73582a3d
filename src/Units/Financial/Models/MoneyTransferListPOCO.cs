/*
 * Holds the state behind the money transfer screens: the loaded articles and cashboxes, the sorted
 * list of transfers, and two independent sets of selections, one for filtering and one suffixed
 * ForAddEdit for creating or editing. Every property raises change notifications through MvvmCross
 * SetProperty. Choosing a transfer type clears every cashbox selection and rebuilds the matching
 * article list. HandleRange turns incoming records into views, fills in their names from the
 * loaded articles and cashboxes, then creates or extends the sorted collection, so articles and
 * cashboxes must be loaded before transfers for names to appear.
 */
namespace welbeTra.Core.Units.Financial.Models
{
#pragma warning disable 618
    using Collections;
    using Comparers;
    using Enums;
    using MvvmCross.Core.ViewModels;
    using Resources;
    using System.Collections.Generic;
    using System.Linq;

    public class MoneyTransferListPOCO : MvxNotifyPropertyChanged
    {
        private List<MoneyArticle> _moneyArticles;
        private MoneyTransferCollection _moneyTransferItemsSource;
        private MvxObservableCollection<Cashbox> _cashboxItemsSource;
        private MvxObservableCollection<MoneyArticle> _moneyArticleItemsSource;
        private MvxObservableCollection<MoneyArticle> _moneyArticleItemsSourceForAddEdit;
        /// <summary>
        /// Starts empty, not null, so bindings have a collection before any article is chosen.
        /// </summary>
        private MvxObservableCollection<MoneyArticle> _selectedMoneyArticlesItemsSource = new MvxObservableCollection<MoneyArticle>();
        /// <summary>
        /// Fixed list of the three transfer types, each with a name looked up through Translator
        /// once, when the object is created.
        /// </summary>
        private List<MoneyTransferType> _moneyTransferTypesItemsSource = new List<MoneyTransferType>
        {
            new MoneyTransferType
                {
                    Type = MoneyTransferTypeEnum.Debit,
                    Name = Translator.GetText("DebitMoneyTransferTypeString")
                },
            new MoneyTransferType
                {
                    Type = MoneyTransferTypeEnum.Credit,
                    Name = Translator.GetText("CreditMoneyTransferTypeString")
                },
            new MoneyTransferType
                {
                    Type = MoneyTransferTypeEnum.Transfer,
                    Name = Translator.GetText("TransferMoneyTransferTypeString")
                }
        };

        private MoneyTransferType _selectedMoneyTransferType;
        private MoneyTransferType _selectedMoneyTransferTypeForAddEdit;
        private Cashbox _selectedReceiverCashbox;
        private Cashbox _selectedSenderCashbox;
        private Cashbox _selectedReceiverCashboxForAddEdit;
        private Cashbox _selectedSenderCashboxForAddEdit;

        public List<MoneyArticle> MoneyArticles
        {
            get => _moneyArticles;
            // Storing new articles also rebuilds MoneyArticleItemsSource unfiltered, which drops
            // any type filter that was applied; MoneyArticleItemsSourceForAddEdit is left as it
            // was.
            set
            {
                this.SetProperty(ref _moneyArticles, value);
                SetArticlesItemsSource(null);
            }
        }

        public MoneyTransferCollection MoneyTransferItemsSource
        {
            get => _moneyTransferItemsSource;
            set => this.SetProperty(ref _moneyTransferItemsSource, value);
        }

        public MvxObservableCollection<Cashbox> CashboxItemsSource
        {
            get => _cashboxItemsSource;
            set => this.SetProperty(ref _cashboxItemsSource, value);
        }

        public MvxObservableCollection<MoneyArticle> MoneyArticleItemsSource
        {
            get => _moneyArticleItemsSource;
            set => this.SetProperty(ref _moneyArticleItemsSource, value);
        }

        public MvxObservableCollection<MoneyArticle> MoneyArticleItemsSourceForAddEdit
        {
            get => _moneyArticleItemsSourceForAddEdit;
            set => this.SetProperty(ref _moneyArticleItemsSourceForAddEdit, value);
        }

        public MvxObservableCollection<MoneyArticle> SelectedMoneyArticlesItemsSource
        {
            get => _selectedMoneyArticlesItemsSource;
            set => this.SetProperty(ref _selectedMoneyArticlesItemsSource, value);
        }

        public List<MoneyTransferType> MoneyTransferTypesItemsSource
        {
            get => _moneyTransferTypesItemsSource;
            set => this.SetProperty(ref _moneyTransferTypesItemsSource, value);
        }

        public MoneyTransferType SelectedMoneyTransferType
        {
            get => _selectedMoneyTransferType;
            // The result of SetProperty is ignored, so the steps below run even when the same type
            // is assigned again.
            set
            {
                this.SetProperty(ref _selectedMoneyTransferType, value);
                // Clears all four cashbox choices, including the add/edit ones, so any type change
                // leaves no cashbox selected in either set.
                SelectedReceiverCashbox = null;
                SelectedSenderCashbox = null;
                SelectedReceiverCashboxForAddEdit = null;
                SelectedSenderCashboxForAddEdit = null;
                SetArticlesItemsSource(value);
            }
        }

        public MoneyTransferType SelectedMoneyTransferTypeForAddEdit
        {
            get => _selectedMoneyTransferTypeForAddEdit;
            set
            {
                this.SetProperty(ref _selectedMoneyTransferTypeForAddEdit, value);
                // Mirrors the filter setter: the filter's cashbox choices are cleared as well,
                // though only the add/edit article list is rebuilt.
                SelectedReceiverCashbox = null;
                SelectedSenderCashbox = null;
                SelectedReceiverCashboxForAddEdit = null;
                SelectedSenderCashboxForAddEdit = null;
                SetArticlesItemsSourceForAddEdit(value);
            }
        }

        public Cashbox SelectedReceiverCashbox
        {
            get => _selectedReceiverCashbox;
            set => this.SetProperty(ref _selectedReceiverCashbox, value);
        }

        public Cashbox SelectedSenderCashbox
        {
            get => _selectedSenderCashbox;
            set => this.SetProperty(ref _selectedSenderCashbox, value);
        }

        public Cashbox SelectedReceiverCashboxForAddEdit
        {
            get => _selectedReceiverCashboxForAddEdit;
            set => this.SetProperty(ref _selectedReceiverCashboxForAddEdit, value);
        }

        public Cashbox SelectedSenderCashboxForAddEdit
        {
            get => _selectedSenderCashboxForAddEdit;
            set => this.SetProperty(ref _selectedSenderCashboxForAddEdit, value);
        }

        /// <summary>
        /// Appends a batch of raw transfers to the displayed list; a null or empty batch changes
        /// nothing.
        /// </summary>
        public void HandleRange(List<MoneyTransfer> items)
        {
            if (items == null || !items.Any())
                return;

            var moneyTransferViews = items.Select(x => new MoneyTransferView(x)).ToList();
            // Names are resolved now from MoneyArticles and CashboxItemsSource; if those are not
            // loaded yet, the names stay null and this class does not fill them later.
            moneyTransferViews.ForEach(SetNames);

            // The first non-empty batch builds the collection with the newest-first comparer;
            // later batches go to the collection's own HandleRange.
            if (MoneyTransferItemsSource == null)
            {
                MoneyTransferItemsSource = new MoneyTransferCollection(moneyTransferViews, MoneyTransferComparer.Instance);
            }
            else
            {
                MoneyTransferItemsSource.HandleRange(moneyTransferViews);
            }
        }

        /// <summary>
        /// Rebuilds the filter's article list as a fresh collection: all articles when value is
        /// null, otherwise only those whose Type equals value.Type, so Credit keeps only credit
        /// articles. MoneyArticles must be non-null before a type is chosen, because Where is
        /// called on it directly.
        /// </summary>
        public void SetArticlesItemsSource(MoneyTransferType value)
        {
            if (value == null)
            {
                MoneyArticleItemsSource = new MvxObservableCollection<MoneyArticle>(MoneyArticles);
                return;
            }

            MoneyArticleItemsSource =
                new MvxObservableCollection<MoneyArticle>(MoneyArticles.Where(x => x.Type == value.Type));
        }

        /// <summary>
        /// Same rule as SetArticlesItemsSource, but it writes the add/edit article list and leaves
        /// the filter list untouched.
        /// </summary>
        public void SetArticlesItemsSourceForAddEdit(MoneyTransferType value)
        {
            if (value == null)
            {
                MoneyArticleItemsSourceForAddEdit = new MvxObservableCollection<MoneyArticle>(MoneyArticles);
                return;
            }

            MoneyArticleItemsSourceForAddEdit = new MvxObservableCollection<MoneyArticle>(
                MoneyArticles.Where(x => x.Type == value.Type));
        }

        /// <summary>
        /// Copies display names onto a view by id; the null-conditional lookups leave a name null
        /// when the source list is missing or no id matches, and with duplicate ids the first match
        /// wins.
        /// </summary>
        private void SetNames(MoneyTransferView item)
        {
            if (item == null)
                return;

            item.ArticleName = MoneyArticles?.FirstOrDefault(x => x.Id == item.ArticleId)?.Name;
            item.CashboxSenderName = CashboxItemsSource?.FirstOrDefault(x => x.Id == item.CashboxSender)?.Name;
            item.CashboxReceiverName = CashboxItemsSource?.FirstOrDefault(x => x.Id == item.CashboxReceiver)?.Name;
        }
    }
}
