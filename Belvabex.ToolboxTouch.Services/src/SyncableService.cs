/*
 * Base class for services that download data in throttled parallel steps and report progress. Each
 * step waits on a shared semaphore, runs, and has its time sent to analytics. It then bumps the
 * finished count, raises LoadingTextUpdated, and either rethrows its fault or calls the success
 * callback.
 */
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Model;
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;

namespace Belvabex.ToolboxTouch.Services
{
    public class SyncableService
    {
        public EventHandler<string> LoadingTextUpdated { get; set; }

        /// <summary>
        /// Denominator of the progress text; this class only reads it.
        /// </summary>
        protected int totalTasks;

        protected int tasksFinished;
        private string category;
        private string mainCategory;
        private readonly IAnalyticsService analyticsService;

        public SyncableService(IAnalyticsService analyticsService, string category, string mainCategory)
        {
            this.analyticsService = analyticsService;
            this.category = category;
            this.mainCategory = mainCategory;
        }

        protected async Task AnalyticDownloader(Func<Task> downloadMethod, SemaphoreSlim throttler, Action onSuccess)
        {
            // Waiting before the stopwatch starts keeps time spent queued behind the semaphore out
            // of the reported duration.
            await throttler.WaitAsync();
            var stopWatch = Stopwatch.StartNew();
            await downloadMethod.Invoke()
                .ContinueWith((t) =>
                {
                    try
                    {

                        stopWatch.Stop();
                        analyticsService.TrackDownSyncTimerEvent(mainCategory, downloadMethod.Method.Name, stopWatch.ElapsedMilliseconds / 1000);
                        tasksFinished++;
                        UpdateLoadingMessage();
                        // Throwing here faults the continuation task, which the caller's await
                        // surfaces, and onSuccess is skipped.
                        CheckTaskIsFaulted(t);
                        onSuccess?.Invoke();

                    }
                    finally
                    {
                        throttler.Release();
                    }
                });
        }


        protected Task AnalyticDownloader(Task task, SemaphoreSlim throttler)
        {
            // Passes no success callback, so only timing, progress and fault handling apply to
            // this task.
            return AnalyticDownloader(() => task, throttler, null);
        }

        protected void UpdateLoadingMessage()
        {
            // With 3 of 10 steps done this gives "3/10 " followed by the category.
            LoadingTextUpdated?.Invoke(this, $"{tasksFinished}/{totalTasks} {category}");
        }

        private void CheckTaskIsFaulted(Task t)
        {
            if (t.IsFaulted)
            {
                analyticsService.TrackError(t.Exception, null);
                throw t.Exception;
            }
        }
    }

}
