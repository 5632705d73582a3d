// Stands in for MvvmCross 5 (not the real library): application start-up, property-change
// notification, the view-model base and its loader. Written from the callers in src/.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using MvvmCross.Platform;

namespace MvvmCross.Core.ViewModels
{
    public interface IMvxAppStart
    {
        void Start(object hint = null);
    }

    /// <summary>
    /// Base of the core's App. The host creates it, calls Initialize, then starts the registered
    /// app start through Mvx.Resolve&lt;IMvxAppStart&gt;().
    /// </summary>
    public abstract class MvxApplication
    {
        public virtual void Initialize() { }

        /// <summary>
        /// Non-abstract, non-generic classes with a public constructor from the concrete
        /// application's assembly, internal ones included.
        /// </summary>
        protected IEnumerable<Type> CreatableTypes()
            => GetType().Assembly.GetTypes()
                .Where(t => t.IsClass && !t.IsAbstract && !t.ContainsGenericParameters && t.GetConstructors().Length > 0);

        protected void RegisterAppStart(IMvxAppStart appStart) => Mvx.RegisterSingleton(appStart);
    }

    /// <summary>
    /// Raises PropertyChanged synchronously on the calling thread.
    /// </summary>
    public abstract class MvxNotifyPropertyChanged : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Stores the value and raises the event only when it differs; returns whether it did.
        /// </summary>
        protected bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(storage, value))
                return false;
            storage = value;
            RaisePropertyChanged(propertyName);
            return true;
        }

        protected void RaisePropertyChanged(string propertyName)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        /// <summary>
        /// Takes a property access such as () => NotIsBusy.
        /// </summary>
        protected void RaisePropertyChanged<T>(Expression<Func<T>> property)
            => RaisePropertyChanged((property.Body as MemberExpression)?.Member.Name
                ?? throw new ArgumentException("Expected a property access such as () => Name.", nameof(property)));
    }

    public interface IMvxViewModel { }

    /// <summary>
    /// Navigation builds the view model, prepares it, awaits Initialize, shows it, then calls Start.
    /// </summary>
    public abstract class MvxViewModel : MvxNotifyPropertyChanged, IMvxViewModel
    {
        public virtual Task Initialize() => Task.CompletedTask;

        public virtual void Start() { }

        internal virtual void PrepareParameter(object parameter) { }
    }

    public abstract class MvxViewModel<TParameter, TResult> : MvxViewModel
    {
        /// <summary>
        /// The parameter is null when the screen is shown without one.
        /// </summary>
        public abstract void Prepare(TParameter parameter);

        internal override void PrepareParameter(object parameter)
            => Prepare(parameter == null ? default : (TParameter)parameter);
    }

    /// <summary>
    /// There is no UI dispatcher here, so work meant for the main thread runs inline.
    /// </summary>
    public class MvxObservableCollection<T> : ObservableCollection<T>
    {
        public MvxObservableCollection() { }

        public MvxObservableCollection(IEnumerable<T> items) : base(items) { }

        public void AddRange(IEnumerable<T> items)
        {
            foreach (var item in items)
                Add(item);
        }

        protected void InvokeOnMainThread(Action action) => action();
    }

    public class MvxBundle { }

    public class MvxViewModelRequest
    {
        public MvxViewModelRequest(Type viewModelType, MvxBundle parameterBundle, MvxBundle presentationBundle)
        {
            ViewModelType = viewModelType;
        }

        public Type ViewModelType { get; }
    }

    public interface IMvxViewModelLoader
    {
        IMvxViewModel LoadViewModel(MvxViewModelRequest request, MvxBundle savedState);
    }

    /// <summary>
    /// Builds the view model through the container and prepares it without a parameter; nothing is
    /// shown and Initialize is left to the caller.
    /// </summary>
    public class MvxViewModelLoader : IMvxViewModelLoader
    {
        public IMvxViewModel LoadViewModel(MvxViewModelRequest request, MvxBundle savedState)
        {
            var viewModel = (MvxViewModel)Mvx.IocConstruct(request.ViewModelType);
            viewModel.PrepareParameter(null);
            return viewModel;
        }
    }
}
