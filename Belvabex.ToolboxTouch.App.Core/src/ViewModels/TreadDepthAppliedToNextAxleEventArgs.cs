/*
 * Carries one tread-depth value, fixed at construction, for an event about the next axle.
 */
using System;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels
{
    public class TreadDepthAppliedToNextAxleEventArgs : EventArgs
    {
        public TreadDepthAppliedToNextAxleEventArgs(double treadDepth)
        {
            TreadDepth = treadDepth;
        }

        public double TreadDepth { get; }
    }
}
