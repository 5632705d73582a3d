// Stands in for MvvmCross 5 (not the real library): view-model navigation with results. Written
// from the callers in src/.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;

namespace MvvmCross.Core.Navigation
{
    public interface IMvxNavigationService
    {
        Task Navigate<TViewModel>() where TViewModel : IMvxViewModel;
        Task Navigate<TViewModel, TParameter>(TParameter param) where TViewModel : IMvxViewModel;
        Task<TResult> Navigate<TViewModel, TResult>() where TViewModel : IMvxViewModel;
        Task<TResult> Navigate<TViewModel, TParameter, TResult>(TParameter param) where TViewModel : IMvxViewModel;
        Task<bool> Close(IMvxViewModel viewModel);
        Task<bool> Close<TResult>(IMvxViewModel viewModel, TResult result);
    }

    /// <summary>
    /// Keeps the open screens as a stack of view models; the host shows the top one. A target is
    /// built through the container, prepared with the parameter (null when there is none), awaited
    /// through Initialize, pushed, then started. Navigate completes once the screen is pushed; the
    /// result forms complete when the target is closed, with null when it closes without a result.
    /// </summary>
    public class MvxNavigationService : IMvxNavigationService
    {
        private readonly object _sync = new object();
        private readonly List<IMvxViewModel> _stack = new List<IMvxViewModel>();
        private readonly Dictionary<IMvxViewModel, TaskCompletionSource<object>> _open =
            new Dictionary<IMvxViewModel, TaskCompletionSource<object>>(ReferenceEqualityComparer.Instance);

        /// <summary>
        /// A snapshot of the shown view models, bottom first.
        /// </summary>
        public IReadOnlyList<IMvxViewModel> Stack
        {
            get { lock (_sync) return _stack.ToArray(); }
        }

        /// <summary>
        /// Raised after a view model is pushed or removed, on the thread that did it.
        /// </summary>
        public event EventHandler StackChanged;

        public Task Navigate<TViewModel>() where TViewModel : IMvxViewModel
            => Show(typeof(TViewModel), null);

        public Task Navigate<TViewModel, TParameter>(TParameter param) where TViewModel : IMvxViewModel
            => Show(typeof(TViewModel), param);

        public async Task<TResult> Navigate<TViewModel, TResult>() where TViewModel : IMvxViewModel
            => ToResult<TResult>(await await Show(typeof(TViewModel), null));

        public async Task<TResult> Navigate<TViewModel, TParameter, TResult>(TParameter param) where TViewModel : IMvxViewModel
            => ToResult<TResult>(await await Show(typeof(TViewModel), param));

        public Task<bool> Close(IMvxViewModel viewModel) => Close<object>(viewModel, null);

        /// <summary>
        /// Returns false when the view model is not open.
        /// </summary>
        public Task<bool> Close<TResult>(IMvxViewModel viewModel, TResult result)
        {
            TaskCompletionSource<object> closed;
            bool wasShown;
            lock (_sync)
            {
                if (!_open.Remove(viewModel, out closed))
                    return Task.FromResult(false);
                wasShown = _stack.RemoveAll(v => ReferenceEquals(v, viewModel)) > 0;
            }
            if (wasShown)
                StackChanged?.Invoke(this, EventArgs.Empty);
            closed.TrySetResult(result);
            return Task.FromResult(true);
        }

        /// <summary>
        /// Completes when the screen is shown, with a task that completes when it is closed. A view
        /// model that closes itself during Initialize is never pushed.
        /// </summary>
        private async Task<Task<object>> Show(Type viewModelType, object parameter)
        {
            var viewModel = (MvxViewModel)Mvx.IocConstruct(viewModelType);
            var closed = new TaskCompletionSource<object>();
            lock (_sync)
                _open.Add(viewModel, closed);
            try
            {
                viewModel.PrepareParameter(parameter);
                await viewModel.Initialize();
            }
            catch
            {
                lock (_sync)
                    _open.Remove(viewModel);
                throw;
            }
            lock (_sync)
            {
                if (!_open.ContainsKey(viewModel))
                    return closed.Task;
                _stack.Add(viewModel);
            }
            StackChanged?.Invoke(this, EventArgs.Empty);
            viewModel.Start();
            return closed.Task;
        }

        private static TResult ToResult<TResult>(object result) => result == null ? default : (TResult)result;
    }
}
