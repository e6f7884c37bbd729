/*
 * Carries one pressure value, fixed at construction, for an event about the next axle.
 */
using System;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels
{
    public class PressureAppliedToNextAxleEventArgs : EventArgs
    {
        public PressureAppliedToNextAxleEventArgs(double pressure)
        {
            Pressure = pressure;
        }

        public double Pressure { get; }
    }
}
