// Stand-in for MvvmCross's main-thread dispatchers (MvvmCross.Base). There is no UI thread here, so
// every action runs inline on the calling thread.
using System;
using System.Threading.Tasks;

namespace MvvmCross.Base
{
    public interface IMvxMainThreadDispatcher
    {
        [Obsolete("Use IMvxMainThreadAsyncDispatcher.ExecuteOnMainThreadAsync instead")]
        bool RequestMainThreadAction(Action action, bool maskExceptions = true);
        bool IsOnMainThread { get; }
    }

    public interface IMvxMainThreadAsyncDispatcher
    {
        Task ExecuteOnMainThreadAsync(Action action, bool maskExceptions = true);
        Task ExecuteOnMainThreadAsync(Func<Task> action, bool maskExceptions = true);
        bool IsOnMainThread { get; }
    }

    /// <summary>Runs each action at once on the calling thread; masked exceptions are swallowed.</summary>
    public class MvxMainThreadAsyncDispatcher : IMvxMainThreadDispatcher, IMvxMainThreadAsyncDispatcher
    {
        /// <summary>
        /// This is fixed at true in this stub. MvvmCross's platform dispatchers report whether the
        /// caller is actually on the UI thread.
        /// </summary>
        public virtual bool IsOnMainThread => true;

        public bool RequestMainThreadAction(Action action, bool maskExceptions = true)
        {
            try
            {
                action();
            }
            catch (Exception) when (maskExceptions)
            {
            }
            return true;
        }

        public Task ExecuteOnMainThreadAsync(Action action, bool maskExceptions = true)
        {
            RequestMainThreadAction(action, maskExceptions);
            return Task.CompletedTask;
        }

        public async Task ExecuteOnMainThreadAsync(Func<Task> action, bool maskExceptions = true)
        {
            try
            {
                await action().ConfigureAwait(false);
            }
            catch (Exception) when (maskExceptions)
            {
            }
        }
    }

    /// <summary>Base of objects that post work to the main thread through the registered dispatcher.</summary>
    public abstract class MvxMainThreadDispatchingObject
    {
        private static readonly MvxMainThreadAsyncDispatcher InlineDispatcher = new MvxMainThreadAsyncDispatcher();

        protected IMvxMainThreadAsyncDispatcher AsyncDispatcher
        {
            get
            {
                var provider = Mvx.IoCProvider;
                if (provider != null && provider.TryResolve<IMvxMainThreadAsyncDispatcher>(out var dispatcher))
                    return dispatcher;
                return InlineDispatcher;
            }
        }

        protected void InvokeOnMainThread(Action action, bool maskExceptions = true)
            => AsyncDispatcher.ExecuteOnMainThreadAsync(action, maskExceptions);

        protected Task InvokeOnMainThreadAsync(Action action, bool maskExceptions = true)
            => AsyncDispatcher.ExecuteOnMainThreadAsync(action, maskExceptions);
    }
}
