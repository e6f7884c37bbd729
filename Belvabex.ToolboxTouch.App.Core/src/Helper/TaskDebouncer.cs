/*
 * Delays an action and drops it if another Debounce call arrives during the wait, so only the last
 * call of a burst runs. Each call cancels the token source stored by the previous call and
 * installs a new one. The delay's continuation runs the action only when that delay was not
 * cancelled. With a 300 ms wait, calls at 0 and 100 ms run the action once, near 400 ms.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Belvabex.ToolboxTouch.App.Core.Helper
{
    public class TaskDebouncer
    {
        /// <summary>
        /// Token source of the most recent call, replaced on every call.
        /// </summary>
        CancellationTokenSource tokenSource;
        int millisecondsToWait;

        public TaskDebouncer(int millisecondsToWait)
        {
            this.millisecondsToWait = millisecondsToWait;
        }

        public async Task Debounce(Func<Task> action)
        {
            tokenSource?.Cancel();
            tokenSource = new CancellationTokenSource();
            // A cancelled delay sets task.IsCanceled, so a superseded call's returned task
            // completes without running the action and without throwing. Unwrap makes the await
            // also wait for the action itself.
            await Task.Delay(millisecondsToWait, tokenSource.Token).ContinueWith(
                async (task) =>
                {
                    if (!task.IsCanceled)
                    {
                        await action();
                    }
                }).Unwrap();
        }

        public async Task Debounce(Func<CancellationToken, Task> action)
        {
            tokenSource?.Cancel();
            tokenSource = new CancellationTokenSource();
            await Task.Delay(millisecondsToWait, tokenSource.Token).ContinueWith(
                async (task) =>
                {
                    try
                    {
                        if (!task.IsCanceled)
                        {
                            // The field is read when the action starts, so the action gets the
                            // latest token, and a later Debounce call can cancel it mid-run.
                            // OperationCanceledException is swallowed; other exceptions reach the
                            // awaiting caller.
                            await action(tokenSource.Token);
                        }
                    }
                    catch (OperationCanceledException) { }
                }).Unwrap();
        }
    }
}
