/*
 * Finds the name of the view model that is creating a tracked command. It searches the call stack
 * for a declaring type whose name ends in ViewModel, and falls back to Unknown.
 */
using System.Diagnostics;

namespace Belvabex.ToolboxTouch.App.Core.Command
{
    public class TrackableCommandViewModelParser
    {
        private const string VIEWMODEL = "ViewModel";
        private const string UNKNOWN = "Unknown";

        public string DetermineCallingViewModel()
        {
            string determinedViewModelName = null;

            // Only frames 0 to 6 are searched, and the parser and the command constructors fill
            // the lowest of them.
            for(int i = 0; i < 7; i++)
            {
                string stackTraceViewModelName = new StackTrace()?.GetFrame(i)?.GetMethod()?.DeclaringType?.Name;   
                
                if(stackTraceViewModelName != null && stackTraceViewModelName.EndsWith(VIEWMODEL))
                {
                    determinedViewModelName = stackTraceViewModelName;
                    break;
                }
            }

            return determinedViewModelName ?? UNKNOWN;
        }
    }
}
