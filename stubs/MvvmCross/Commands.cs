// Stands in for MvvmCross 5 (not the real library): the command types view models expose to
// views. Written from the callers in src/.
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

namespace MvvmCross.Core.ViewModels
{
    public interface IMvxCommand : ICommand
    {
        void RaiseCanExecuteChanged();
    }

    public interface IMvxAsyncCommand : IMvxCommand
    {
        Task ExecuteAsync(object parameter = null);
    }

    public interface IMvxAsyncCommand<T> : IMvxCommand
    {
        Task ExecuteAsync(T parameter);
    }

    public abstract class MvxCommandBase : IMvxCommand
    {
        public event EventHandler CanExecuteChanged;

        public abstract bool CanExecute(object parameter);

        public abstract void Execute(object parameter);

        public void RaiseCanExecuteChanged() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);

        protected static T Cast<T>(object parameter) => parameter == null ? default : (T)parameter;
    }

    public class MvxCommand : MvxCommandBase
    {
        private readonly Action _execute;

        public MvxCommand(Action execute)
        {
            _execute = execute;
        }

        /// <summary>
        /// CanExecute always returns true in this stub, which takes no canExecute function, unlike
        /// MvvmCross, whose MvxCommand constructor accepts one.
        /// </summary>
        public override bool CanExecute(object parameter) => true;

        public override void Execute(object parameter) => _execute();
    }

    public class MvxCommand<T> : MvxCommandBase
    {
        private readonly Action<T> _execute;

        public MvxCommand(Action<T> execute)
        {
            _execute = execute;
        }

        public override bool CanExecute(object parameter) => true;

        public override void Execute(object parameter) => _execute(Cast<T>(parameter));
    }

    /// <summary>
    /// Unless concurrent executions are allowed, the command cannot execute while it is running and
    /// a second ExecuteAsync returns at once. ExecuteAsync completes when the work does, so a host
    /// can await a command.
    /// </summary>
    public abstract class MvxAsyncCommandBase : MvxCommandBase
    {
        private readonly Func<object, Task> _execute;
        private readonly Func<bool> _canExecute;
        private readonly bool _allowConcurrentExecutions;
        private int _running;

        protected MvxAsyncCommandBase(Func<object, Task> execute, Func<bool> canExecute, bool allowConcurrentExecutions)
        {
            _execute = execute;
            _canExecute = canExecute;
            _allowConcurrentExecutions = allowConcurrentExecutions;
        }

        public bool IsRunning => Volatile.Read(ref _running) > 0;

        public override bool CanExecute(object parameter)
            => (_allowConcurrentExecutions || !IsRunning) && (_canExecute == null || _canExecute());

        /// <summary>
        /// Fire and forget, like an async void handler: a failure surfaces as an unhandled exception.
        /// </summary>
        public override async void Execute(object parameter) => await ExecuteAsync(parameter);

        public async Task ExecuteAsync(object parameter = null)
        {
            if (_canExecute != null && !_canExecute())
                return;
            if (_allowConcurrentExecutions)
                Interlocked.Increment(ref _running);
            else if (Interlocked.CompareExchange(ref _running, 1, 0) != 0)
                return;
            RaiseCanExecuteChanged();
            try
            {
                await _execute(parameter);
            }
            finally
            {
                Interlocked.Decrement(ref _running);
                RaiseCanExecuteChanged();
            }
        }
    }

    public class MvxAsyncCommand : MvxAsyncCommandBase, IMvxAsyncCommand
    {
        public MvxAsyncCommand(Func<Task> execute, Func<bool> canExecute = null, bool allowConcurrentExecutions = false)
            : base(_ => execute(), canExecute, allowConcurrentExecutions) { }
    }

    public class MvxAsyncCommand<T> : MvxAsyncCommandBase, IMvxAsyncCommand<T>
    {
        /// <summary>
        /// This stub takes no canExecute function or concurrency flag and always runs one execution
        /// at a time, unlike MvvmCross, whose MvxAsyncCommand&lt;T&gt; constructor accepts both.
        /// </summary>
        public MvxAsyncCommand(Func<T, Task> execute)
            : base(parameter => execute(Cast<T>(parameter)), null, false) { }

        public Task ExecuteAsync(T parameter) => base.ExecuteAsync(parameter);
    }
}
