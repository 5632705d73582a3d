/*
 * Drives a form that creates, edits or deletes one money transfer. Prepare stores the id,
 * operation and existing transfer from the navigation parameter. Initialize then fills the form:
 * for a create it uses the profile and today's date, and for an edit it matches the stored
 * transfer's type, article and cashboxes against the shared list's item sources. Save checks the
 * form, builds a MoneyTransfer and calls add or edit according to the operation, while delete
 * sends only the id. Both close the view on success and otherwise show the returned message as an
 * alert. Prepare must run before Initialize, because Initialize branches on the operation and
 * reads the stored transfer.
 */
using System;
using System.Globalization;
using System.Linq;
using MvvmCross.Core.ViewModels;
using welbeTra.Core.Common.Enums;
using welbeTra.Core.Common.Extensions;
using welbeTra.Core.Common.Models;
using welbeTra.Core.Common.Models.ViewModelParameters;
using welbeTra.Core.Helpers;
using welbeTra.Core.Units.Financial.Enums;
using welbeTra.Core.Units.Financial.Models;
using welbeTra.Core.Units.Financial.Services.Abstractions;
using welbeTra.Core.Units.Profile.Abstractions;
using welbeTra.Core.ViewModels.Abstract;

namespace welbeTra.Core.ViewModels.Financial
{
    /// <summary>
    /// GetText, AsyncAlertFromResources, NavigationService and ServerCommandWrapperService come
    /// from BaseViewModel, since the class does not declare them.
    /// </summary>
    public class AddTransactionViewModel : BaseViewModel
    {
        #region Constructor data

        private readonly IMoneyTransferOperationService _moneyTransferOperationService;
        private readonly IProfileService _profileService;

        #endregion Constructor data

        #region Parameter data

        /// <summary>
        /// Holds the transfer being edited; Initialize and Save read its fields only when the
        /// operation is not Create.
        /// </summary>
        private MoneyTransferPOCO _moneyTransfer;
        /// <summary>
        /// Keeps the enum default if Prepare receives no parameter, and both commands and
        /// Initialize branch on it.
        /// </summary>
        private Operation _operation;
        private string _id;

        #endregion Parameter data

        public override string Title => GetText("NewTransactionWindow");

        public AddTransactionViewModel(IMoneyTransferOperationService moneyTransferOperationService, IProfileService profileService)
        {
            _moneyTransferOperationService = moneyTransferOperationService;
            _profileService = profileService;

            // The type and cashbox selections are read from and written to this list object, not
            // to fields of this view model, and Save takes them from there.
            MoneyTransferList = _moneyTransferOperationService.MoneyTransferList;
        }

        #region Properties
        private MoneyTransferListPOCO _moneyTransferList;
        public MoneyTransferListPOCO MoneyTransferList
        {
            get { return _moneyTransferList; }
            set { SetProperty(ref _moneyTransferList, value); }
        }

        private string _comment;
        public string Comment
        {
            get { return _comment; }
            set { SetProperty(ref _comment, value); }
        }

        /// <summary>
        /// Holds the number that Save sends, while Amount only holds the text shown in the view.
        /// </summary>
        private double _trueAmount = 0;
        private string _amount;
        public string Amount
        {
            get { return _amount; }
            set
            {
                // An empty or null text is accepted as is, and _trueAmount is reset to zero.
                if (string.IsNullOrEmpty(value))
                {
                    _trueAmount = 0;
                    SetProperty(ref _amount, value);
                    return;
                }

                // Without this step "12,5" would parse as 125, because NumberStyles.Any lets the
                // invariant culture read the comma as a thousands separator; with it the value is
                // 12.5.
                value = value.Replace(',', '.');

                bool success = Double.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out var amount);
                if (!success)
                {
                    // Parsing failed, so _amount and _trueAmount keep their previous values, and
                    // the raised change makes the bound view show the old text again.
                    RaisePropertyChanged(() => Amount);
                    return;
                }

                // Rounds to two decimals for the saved value, so "12.345" stores 12.35 with
                // midpoint-to-even rounding and "12.344" stores 12.34. Amount is rebuilt from this
                // value unless the input ends in a dot or in a zero after a dot.
                _trueAmount = Math.Round(amount, 2);
                // A value ending in "." still parses, since "12." gives 12, but it is kept as
                // typed. Replacing it with "12" would strip the dot and the user could never type
                // a decimal part. A trailing zero after the dot, as in "12.0", is kept the same way.
                if (value.EndsWith(".") || (value.Contains(".") && value.EndsWith("0")))
                {
                    SetProperty(ref _amount, value);
                }
                else
                {
                    // ToString uses the current culture and may show a comma separator; the next
                    // edit turns that comma back into a dot before parsing.
                    SetProperty(ref _amount, _trueAmount.ToString());
                }
            }
        }

        private DateTime? _selectedDate;
        public DateTime? SelectedDate
        {
            get { return _selectedDate; }
            set
            {
                // A null value skips this block, because a null hour never equals zero. A time of
                // exactly 00:00, as from a date-only picker or DateTime.Today, gets the current
                // clock time added: picking a day at 14:37 stores that day at 14:37.
                if ((value?.Hour == 0) && (value?.Minute == 0))
                {
                    value = value?.Add(TimeSpan.FromHours(DateTime.Now.Hour));
                    value = value?.Add(TimeSpan.FromMinutes(DateTime.Now.Minute));
                }

                SetProperty(ref _selectedDate, value);
                // DisplayDate always receives the adjusted value, so it matches SelectedDate.
                DisplayDate = value;
            }
        }
        
        private DateTime? _displayDate;
        public DateTime? DisplayDate
        {
            get { return _displayDate; }
            set { SetProperty(ref _displayDate, value); }
        }

        private string _responsibleName;
        public string ResponsibleName
        {
            get { return _responsibleName; }
            set { SetProperty(ref _responsibleName, value); }
        }

        private MvxCommand _editSelectedDateFromCommand;
        public System.Windows.Input.ICommand EditSelectedDateFromCommand
        {
            get
            {
                _editSelectedDateFromCommand = _editSelectedDateFromCommand ?? new MvxCommand(async () =>
                    {
                    });
                return _editSelectedDateFromCommand;
            }
        }

        private MoneyArticle _selectedMoneyArticle;
        public MoneyArticle SelectedMoneyArticle
        {
            get { return _selectedMoneyArticle;}
            set{SetProperty(ref _selectedMoneyArticle, value);}
        }

        private MvxAsyncCommand _saveTransactionCommand;
        public IMvxAsyncCommand SaveTransactionCommand
        {
            get
            {
                // The checks run in order (date, transfer type, then article), and the first one
                // that fails shows its alert and stops the save.
                _saveTransactionCommand = _saveTransactionCommand ?? new MvxAsyncCommand(async () =>
                {
                    await ServerCommandWrapperService.ServerCommandWrapperWithBusy(async () =>
                    {
                        #region Validation

                        if(!SelectedDate.HasValue)
                        {
                            await AsyncAlertFromResources("SelectDateString");
                            return;
                        }

                        if (MoneyTransferList.SelectedMoneyTransferTypeForAddEdit == null)
                        {
                            await AsyncAlertFromResources("SelectMoneyTransferTypeString");
                            return;
                        }

                        // A Transfer moves money between cashboxes and needs no article, so only
                        // the other types require one.
                        if ((SelectedMoneyArticle == null) && !(MoneyTransferList.SelectedMoneyTransferTypeForAddEdit.Type == MoneyTransferTypeEnum.Transfer))
                        {
                            await AsyncAlertFromResources("SelectMoneyArticleString");
                            return;
                        }

                        #endregion
                        // For a Transfer the article is sent as null even if one is still
                        // selected. On Create the creator is the current profile and Updated is 0;
                        // on Update the stored creator and Updated value are kept. The local date
                        // is turned into UTC before being converted to milliseconds.
                        MoneyTransfer moneyTransfer = new MoneyTransfer()
                        {
                            Id = _id,
                            ArticleId = MoneyTransferList.SelectedMoneyTransferTypeForAddEdit.Type == MoneyTransferTypeEnum.Transfer
                                ? null
                                : SelectedMoneyArticle?.Id,
                            CashboxReceiver = MoneyTransferList.SelectedReceiverCashboxForAddEdit?.Id,
                            CashboxSender = MoneyTransferList.SelectedSenderCashboxForAddEdit?.Id,
                            Comment = Comment,
                            Amount = _trueAmount,
                            CreatorId = _operation == Operation.Create
                                        ? _profileService.Profile.Id
                                        : _moneyTransfer.CreatorId,
                            CreatorName = _moneyTransfer?.CreatorName,
                            Date = SelectedDate.Value.ToUniversalTime().DateTimeInUtcMilliseconds(),
                            ResponsibleId = _profileService.Profile.Id,
                            Type = MoneyTransferList.SelectedMoneyTransferTypeForAddEdit.Type,
                            Updated = _operation == Operation.Create
                                        ? 0
                                        : _moneyTransfer?.Updated ?? 0
                        };

                        // Create and Update each send one request. If the operation is neither, no
                        // request is sent and the view still closes.
                        if (_operation == Operation.Create)
                        {
                            TryResult<string> add = await _moneyTransferOperationService.AddMoneyTransfer(moneyTransfer);
                            if (!add.OperationSucceeded)
                            {
                                await AsyncAlertFromResources(add.Result);
                                return;
                            }
                        }

                        if (_operation == Operation.Update)
                        {
                            TryResult<string> edit = await _moneyTransferOperationService.EditMoneyTransfer(moneyTransfer);
                            if (!edit.OperationSucceeded)
                            {
                                await AsyncAlertFromResources(edit.Result);
                                return;
                            }
                        }

                        await NavigationService.Close(this);
                    });
                });
                return _saveTransactionCommand;
            }
        }

        private MvxAsyncCommand _deleteTransactionCommand;
        public IMvxAsyncCommand DeleteTransactionCommand
        {
            get
            {
                _deleteTransactionCommand = _deleteTransactionCommand ?? new MvxAsyncCommand(async () =>
                {
                    await ServerCommandWrapperService.ServerCommandWrapperWithBusy(async () =>
                    {
                        #region Validation

                        // A transfer that was never saved has no server record to delete, so the
                        // user is told so instead.
                        if (_operation == Operation.Create)
                        {
                            await AsyncAlertFromResources("NotSavedNow");
                            return;
                        }

                        #endregion

                        // The delete request carries only the id; no other field is set.
                        var moneyTransfer = new MoneyTransfer()
                        {
                            Id = _id
                        };
                        TryResult<string> deleting = await _moneyTransferOperationService.DeleteMoneyTransfer(moneyTransfer);
                        if (!deleting.OperationSucceeded)
                        {
                            await AsyncAlertFromResources(deleting.Result);
                            return;
                        }

                        await NavigationService.Close(this);
                    });
                });
                return _deleteTransactionCommand; 
            }
        }
        #endregion Properties

        /// <summary>
        /// A null or undeserializable parameter leaves the id, operation and transfer at their
        /// defaults.
        /// </summary>
        public override void Prepare(ViewModelParameter parameter)
        {
            MoneyTransferParameter p = parameter?.Deserialize<MoneyTransferParameter>();

            if(p == null)
                return;

            _id = p.Id;
            _operation = p.Operation;
            _moneyTransfer = p.MoneyTransfer;
        }

        public override async System.Threading.Tasks.Task Initialize()
        {
            await ServerCommandWrapperService.ServerCommandWrapperWithBusy(async () =>
            {
                if (_operation == Operation.Create)
                {
                    welbeTra.Core.Units.Profile.Models.Profile profile = _profileService.Profile;
                    // Formats the responsible person as the last name followed by the first
                    // letters of the name and the paternal name, such as "Lastname N. P.";
                    // SafeSubstring handles the initials.
                    ResponsibleName = string.Format("{0} {1}. {2}.",
                        profile.LastName, profile.Name.SafeSubstring(0, 1), profile.PaternalName.SafeSubstring(0, 1));

                    // DateTime.Today is at midnight, so the SelectedDate setter adds the current
                    // hour and minute.
                    SelectedDate = DateTime.Today;
                }
                else
                {
                    // A stored timestamp that converts to exactly midnight also gets the current
                    // time added by the setter.
                    SelectedDate = _moneyTransfer.Date.UnixTimeStampToDateTime();
                    // FirstOrDefault gives null when no item matches, and Save then asks the user
                    // to pick a type again.
                    MoneyTransferList.SelectedMoneyTransferTypeForAddEdit =
                        MoneyTransferList.MoneyTransferTypesItemsSource.FirstOrDefault(x => x.Type == _moneyTransfer.Type);
                    SelectedMoneyArticle =
                        MoneyTransferList.MoneyArticleItemsSourceForAddEdit.FirstOrDefault(
                            x => x.Id == _moneyTransfer.ArticleId);
                    MoneyTransferList.SelectedSenderCashboxForAddEdit =
                        MoneyTransferList.CashboxItemsSource.FirstOrDefault(x => x.Id == _moneyTransfer.CashboxSender);
                    MoneyTransferList.SelectedReceiverCashboxForAddEdit =
                        MoneyTransferList.CashboxItemsSource.FirstOrDefault(x => x.Id == _moneyTransfer.CashboxReceiver);
                    // Goes through the Amount setter, so _trueAmount is parsed and rounded from
                    // this text just as it is for typed input.
                    Amount = _moneyTransfer.Amount.ToString();
                    Comment = _moneyTransfer.Comment;
                    ResponsibleName = _moneyTransfer.ResponsibleName;
                }
            });
        }
    }
}
