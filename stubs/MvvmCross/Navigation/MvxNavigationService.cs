// Stand-in for MvvmCross's navigation service (MvvmCross.Navigation): builds the view model through
// IoC, runs Prepare and Initialize, hands it to the view presenter, and returns the result handed back
// when the view model is closed.
using System;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using MvvmCross.Presenters;
using MvvmCross.ViewModels;

namespace MvvmCross.Navigation
{
    /// <summary>
    /// The interface declares no navigation events; MvvmCross's IMvxNavigationService also raises
    /// events before and after each navigation, close and presentation change, so nothing here can
    /// observe those steps.
    /// </summary>
    public interface IMvxNavigationService
    {
        Task<bool> Navigate<TViewModel>(IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default)
            where TViewModel : IMvxViewModel;

        Task<bool> Navigate<TViewModel, TParameter>(TParameter param, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default)
            where TViewModel : IMvxViewModel<TParameter>;

        Task<TResult> Navigate<TViewModel, TParameter, TResult>(TParameter param, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default)
            where TViewModel : IMvxViewModel<TParameter, TResult>;

        Task<bool> Close(IMvxViewModel viewModel, CancellationToken cancellationToken = default);

        Task<bool> Close<TResult>(IMvxViewModelResult<TResult> viewModel, TResult result, CancellationToken cancellationToken = default);

        Task<bool> ChangePresentation(MvxPresentationHint hint, CancellationToken cancellationToken = default);
    }

    public class MvxNavigationService : IMvxNavigationService
    {
        // The pending results of the view models opened with Navigate<TViewModel, TParameter, TResult>.
        private readonly ConditionalWeakTable<IMvxViewModel, TaskCompletionSource<object>> _pendingResults =
            new ConditionalWeakTable<IMvxViewModel, TaskCompletionSource<object>>();

        /// <summary>The presenter registered in IoC, or null when none is (navigation then only builds the view model).</summary>
        protected virtual IMvxViewPresenter ViewPresenter
        {
            get
            {
                var provider = Mvx.IoCProvider;
                return provider != null && provider.TryResolve<IMvxViewPresenter>(out var presenter) ? presenter : null;
            }
        }

        protected virtual IMvxViewModel ConstructViewModel(Type viewModelType)
        {
            var provider = Mvx.IoCProvider ?? throw new InvalidOperationException("The MvvmCross IoC provider is not set up");
            return (IMvxViewModel)provider.IoCConstruct(viewModelType);
        }

        public async Task<bool> Navigate<TViewModel>(IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default)
            where TViewModel : IMvxViewModel
        {
            var viewModel = ConstructViewModel(typeof(TViewModel));
            viewModel.Prepare();
            return await ShowAndInitialize(viewModel, presentationBundle).ConfigureAwait(false);
        }

        public async Task<bool> Navigate<TViewModel, TParameter>(TParameter param, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default)
            where TViewModel : IMvxViewModel<TParameter>
        {
            var viewModel = (IMvxViewModel<TParameter>)ConstructViewModel(typeof(TViewModel));
            viewModel.Prepare();
            viewModel.Prepare(param);
            return await ShowAndInitialize(viewModel, presentationBundle).ConfigureAwait(false);
        }

        /// <summary>
        /// Completes when the view model is closed: with the result given to Close(viewModel, result),
        /// or default when it is closed without one, cancelled, or its view is destroyed.
        /// </summary>
        public async Task<TResult> Navigate<TViewModel, TParameter, TResult>(TParameter param, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default)
            where TViewModel : IMvxViewModel<TParameter, TResult>
        {
            var viewModel = (IMvxViewModel<TParameter, TResult>)ConstructViewModel(typeof(TViewModel));
            viewModel.Prepare();
            viewModel.Prepare(param);

            // The result is awaited from here on: a Close during Prepare hands back nothing.
            var completion = new TaskCompletionSource<object>(TaskCreationOptions.RunContinuationsAsynchronously);
            viewModel.CloseCompletionSource = completion;
            _pendingResults.AddOrUpdate(viewModel, completion);

            using (cancellationToken.Register(() => _ = Close(viewModel, default(TResult))))
            {
                await ShowAndInitialize(viewModel, presentationBundle).ConfigureAwait(false);
                try
                {
                    var result = await completion.Task.ConfigureAwait(false);
                    return result is TResult typed ? typed : default;
                }
                catch (OperationCanceledException)
                {
                    return default;
                }
                finally
                {
                    _pendingResults.Remove(viewModel);
                }
            }
        }

        private async Task<bool> ShowAndInitialize(IMvxViewModel viewModel, IMvxBundle presentationBundle)
        {
            viewModel.InitializeTask = MvxNotifyTask.Create(() => viewModel.Initialize());

            var presenter = ViewPresenter;
            var shown = true;
            if (presenter != null)
            {
                var request = new MvxViewModelInstanceRequest(viewModel, presentationBundle?.Data);
                // The presenter is called directly on the calling thread, unlike MvvmCross, which
                // routes presenter calls through its view dispatcher so that they run on the main
                // thread.
                shown = await presenter.Show(request).ConfigureAwait(false);
            }

            if (viewModel.InitializeTask?.Task != null)
                await viewModel.InitializeTask.Task.ConfigureAwait(false);

            return shown;
        }

        private async Task<bool> CloseView(IMvxViewModel viewModel)
        {
            var presenter = ViewPresenter;
            return presenter == null || await presenter.Close(viewModel).ConfigureAwait(false);
        }

        public async Task<bool> Close(IMvxViewModel viewModel, CancellationToken cancellationToken = default)
        {
            if (viewModel == null) throw new ArgumentNullException(nameof(viewModel));
            // The result is handed over before the view goes, whose destruction cancels what is still pending.
            CompletePendingResult(viewModel, null);
            return await CloseView(viewModel).ConfigureAwait(false);
        }

        public async Task<bool> Close<TResult>(IMvxViewModelResult<TResult> viewModel, TResult result, CancellationToken cancellationToken = default)
        {
            if (viewModel == null) throw new ArgumentNullException(nameof(viewModel));
            CompletePendingResult(viewModel, result);
            return await CloseView(viewModel).ConfigureAwait(false);
        }

        private void CompletePendingResult(IMvxViewModel viewModel, object result)
        {
            if (_pendingResults.TryGetValue(viewModel, out var completion))
                completion.TrySetResult(result);
        }

        public async Task<bool> ChangePresentation(MvxPresentationHint hint, CancellationToken cancellationToken = default)
        {
            if (hint == null) throw new ArgumentNullException(nameof(hint));
            var presenter = ViewPresenter;
            return presenter == null || await presenter.ChangePresentation(hint).ConfigureAwait(false);
        }
    }
}
