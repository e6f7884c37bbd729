/*
 * Implements the MvvmCross log interface by writing nothing, so output routed to it is discarded.
 * Every level reports as disabled, Log returns true without recording the message, and the Trace
 * overloads take their arguments and return.
 */
using System;
using MvvmCross.Logging;

namespace Belvabex.ToolboxTouch.Droid.App.Views
{
	public class DebugTrace : IMvxLog
	{
	    public bool IsLogLevelEnabled(MvxLogLevel logLevel)
	    {
	        return false;
	    }

	    public bool Log(MvxLogLevel logLevel, Func<string> messageFunc, Exception exception = null, params object[] formatParameters)
	    {
	        return true;
	    }

    	public void Trace(MvxLogLevel level, string tag, Func<string> message)
		{
		}

		public void Trace(MvxLogLevel level, string tag, string message)
		{	
		}

        public void Trace(MvxLogLevel level, string tag, string message, params object[] args)
		{
			try
			{
			}
			catch (FormatException)
			{
                Trace(MvxLogLevel.Error, tag, "Exception during trace of {0} {1}", level, message);
			}
		}
	}
}
