/*
 * Runs a named asynchronous sync step, times it and reports either its duration or its failure to
 * analytics.
 */
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Model;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;

namespace Belvabex.ToolboxTouch.Services
{
    public class SyncActionService : ISyncActionService
    {
        private readonly IAnalyticsService analyticsService;

        public SyncActionService(IAnalyticsService analyticsService)
        {
            this.analyticsService = analyticsService;
        }
        public async Task TryTimedAsyncAction(SyncAction syncAction, string timedActionDescription)
        {

            try
            {
                var stopWatch = Stopwatch.StartNew();
                await syncAction.Action.Invoke();
                stopWatch.Stop();
                // Elapsed time is reported in whole seconds by integer division, so 2500 ms
                // becomes 2 and anything under a second becomes 0; timing is reported only on
                // success.
                analyticsService.TrackDownSyncTimerEvent(timedActionDescription, syncAction.Description, stopWatch.ElapsedMilliseconds / 1000);
            }
            catch (Exception e)
            {
                // On failure the error is logged with the step description mapped to its message
                // and a down-sync error event is sent, then the exception is rethrown so the
                // caller still sees it.
                analyticsService.TrackError(e, new Dictionary<string, string>
                {
                    {syncAction.Description, e.Message }
                });
                analyticsService.TrackFleetDownSyncErrorEvent(syncAction.Description);
                throw;
            }

        }

    }
}
