/*
 * An exception whose StackTrace reports a trace string supplied through SetStackTrack, not the
 * runtime's own trace.
 */
using System;
namespace Belvabex.ToolboxTouch.Droid.App
{
    public class TopActivityException : Exception
    {
        string trace;
        public TopActivityException SetStackTrack(string trace)
        {
            this.trace = trace;
            return this;
        }

        public override string StackTrace => trace;

    }
}
