/*
 * Declares error and event tracking, each taking an optional string dictionary of properties that
 * defaults to null.
 */
using System;
using System.Collections.Generic;

namespace Belvabex.ToolboxTouch.Domain.Interfaces.Providers
{
    public interface IAnalyticsProvider
    {
        void TrackError(Exception e, IDictionary<string, string> properties = null);
        void TrackEvent(string name, IDictionary<string, string> properties = null);
    }
}
