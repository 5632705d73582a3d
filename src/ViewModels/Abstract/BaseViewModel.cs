/*
 * Base view model that takes a ViewModelParameter in and returns a ViewModelResult, adding busy
 * state, localization and a menu. Field initializers resolve services through Mvx. The constructor
 * then subscribes to the command wrapper's busy changes and the notification hub's localization
 * event, loads the menu for this instance and raises Title. OnDestroy disposes the tokens in
 * Subscriptions and detaches both handlers, so the shared hub stops holding this instance only
 * after OnDestroy is called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using MvvmCross.Core.Navigation;
using MvvmCross.Core.ViewModels;
using MvvmCross.Localization;
using MvvmCross.Platform;
using MvvmCross.Plugins.Messenger;
using Newtonsoft.Json;
using welbeTra.Core.Common.Abstractions;
using welbeTra.Core.Common.Services;
using welbeTra.Core.PlatformAbstractions;
using welbeTra.Core.Resources;
using welbeTra.Core.Units.Menu.Abstractions;
using welbeTra.Core.Units.Menu.Models;

namespace welbeTra.Core.ViewModels.Abstract
{
    public class BaseViewModel : MvxViewModel<ViewModelParameter, ViewModelResult>
    {
        private IMvxViewModelLoader _viewModelLoader;
        /// <summary>
        /// Resolves the loader on first use and caches it for later calls.
        /// </summary>
        private IMvxViewModelLoader ViewModelLoader
        {
            get { return _viewModelLoader ?? (_viewModelLoader = Mvx.Resolve<IMvxViewModelLoader>()); }
        }

        /// <summary>
        /// Null until Prepare runs; derived classes read their argument through its Deserialize
        /// method.
        /// </summary>
        protected ViewModelParameter Parameter;


        private bool _isProccessing;
        private bool _isBusy;
        private string _localizationBinding;
        private bool _alreadyClosed;
        private List<CoreMenuItem> _menuItemsSource;

        /// <summary>
        /// Inverse of IsBusy with no change notification of its own, so the IsBusy setter raises
        /// it.
        /// </summary>
        public bool NotIsBusy { get { return !_isBusy; } }

        private string _title = string.Empty;
        public virtual string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }
        /// <summary>
        /// Computed on each read: true only when the list is non-null and holds at least one item.
        /// </summary>
        public bool HasMenu => MenuItemsSource != null && MenuItemsSource.Any();
        public bool IsProccessing
        {
            get => _isProccessing;
            set => SetProperty(ref _isProccessing, value);
        }
        public virtual bool IsBusy
        {
            get => _isBusy;
            set
            {
                // SetProperty returns true only on an actual change, so setting true twice raises
                // NotIsBusy once.
                if (SetProperty(ref _isBusy, value))
                    RaisePropertyChanged(() => NotIsBusy);
            }
        }

        public string LocalizationBinding
        {
            get => _localizationBinding;
            set => SetProperty(ref _localizationBinding, value);
        }

        public bool AlreadyClosed
        {
            get => _alreadyClosed;
            set => SetProperty(ref _alreadyClosed, value);
        }

        /// <summary>
        /// Builds a new binder on each read, keyed by the concrete subclass name that GetType()
        /// returns.
        /// </summary>
        public IMvxLanguageBinder TextSource => new MvxLanguageBinder("", GetType().Name);

        /// <summary>
        /// Lets bindings look up translated text by key, e.g. vm["Save"] returns GetText("Save").
        /// </summary>
        public string this[string resource]
        {
            get { return GetText(resource); }
        }

        protected string GetText(string resource)
        {
            return Translator.GetText(resource);
        }

        /// <summary>
        /// Both keys go through GetText; an omitted title passes an empty key.
        /// </summary>
        protected Task AsyncAlertFromResources(string stringKey, string titleKey = "")
        {
            return UserInteractionService.AlertAsync(GetText(stringKey), GetText(titleKey), "OK");
        }

        /// <summary>
        /// Field initializers run before the constructor body, so these exist when it subscribes.
        /// Each view model creates its own ServerCommandWrapperService, so busy state is per
        /// instance.
        /// </summary>
        protected readonly IMvxMessenger Messenger = Mvx.Resolve<IMvxMessenger>();
        protected readonly IServerCommandWrapperService ServerCommandWrapperService = new ServerCommandWrapperService();
        protected readonly IUserInteractionService UserInteractionService = Mvx.Resolve<IUserInteractionService>();
        protected readonly IMvxNavigationService NavigationService = Mvx.Resolve<IMvxNavigationService>();
        protected readonly List<MvxSubscriptionToken> Subscriptions = new List<MvxSubscriptionToken>();
        protected readonly INotificationHubService NotificationHubService = Mvx.Resolve<INotificationHubService>();
        private readonly IMenuService _menuService = Mvx.Resolve<IMenuService>();

        /// <summary>
        /// Calling the virtual RefreshLocale here runs any override before the derived class's
        /// constructor body, so overrides must not rely on fields that body sets.
        /// </summary>
        public BaseViewModel()
        {
            ServerCommandWrapperService.IsBusyChanged += IsBusyChangedHandler;
            NotificationHubService.OnLocalizationChanged += LocalizationChanged;
            MenuItemsSource = new List<CoreMenuItem>(_menuService.GetMenuForViewModel(this));
            RefreshLocale();
        }

        private bool _canEditView = true;
        public bool CanEditView
        {
            get => _canEditView;
            set => SetProperty(ref _canEditView, value);
        }

        public List<CoreMenuItem> MenuItemsSource
        {
            get => _menuItemsSource;
            set => SetProperty(ref _menuItemsSource, value);
        }


        /// <summary>
        /// Stores the new locale, raising its change, then re-raises Title through RefreshLocale.
        /// </summary>
        private void LocalizationChanged(object sender, string locale)
        {
            LocalizationBinding = locale;
            RefreshLocale();
        }

        /// <summary>
        /// Overrides should call base so Title is still re-raised after a locale change.
        /// </summary>
        protected virtual void RefreshLocale()
        {
            RaisePropertyChanged(nameof(Title));
        }

        public override void Prepare(ViewModelParameter parameter)
        {
            Parameter = parameter;
        }

        /// <summary>
        /// Creates the view model through the loader without navigating to it; the as cast gives
        /// null if the result is not a TViewModel.
        /// </summary>
        public TViewModel LoadViewModel<TViewModel>(MvxBundle parameters = null) where TViewModel : MvxViewModel
        {
            return ViewModelLoader.LoadViewModel(new MvxViewModelRequest(typeof(TViewModel), parameters, null), null) as TViewModel;
        }

        public override void Start()
        {
            base.Start();
            DebugMethod();
        }
        public virtual void OnResume()
        {
            DebugMethod();
        }
        public virtual void OnPause()
        {
            DebugMethod();
        }

        private void IsBusyChangedHandler(object sender, bool e)
            => IsBusy = e;

        /// <summary>
        /// Does nothing; CallerMemberName fills in the caller's name, so call sites pass no
        /// argument.
        /// </summary>
        private void DebugMethod([CallerMemberName] string memberName="") { }
        public virtual void OnDestroy()
        {
            DebugMethod();
            // Disposing a token ends its messenger subscription; the tokens remain in the list
            // afterwards.
            foreach (var subscription in Subscriptions)
                subscription.Dispose();
            // Detaching both handlers releases this instance from the wrapper's and the hub's
            // events.
            ServerCommandWrapperService.IsBusyChanged -= IsBusyChangedHandler;
            NotificationHubService.OnLocalizationChanged -= LocalizationChanged;
        }

        private MvxCommand _closeCommand;
        public virtual ICommand CloseCommand
        {
            get
            {
                // Created on first read and reused; the command awaits NavigationService.Close for
                // this view model.
                return _closeCommand = _closeCommand ?? new MvxCommand(async () =>
                {
                    await NavigationService.Close(this);
                });
            }
        }

        /// <summary>
        /// By default closing is always allowed; overrides can return false.
        /// </summary>
        public virtual Task<bool> CanClose() => Task.FromResult(true);
    }
}
