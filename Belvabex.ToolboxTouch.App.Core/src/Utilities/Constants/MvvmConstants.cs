/*
 * Module name strings. Tracker and YardCheck hold the same text as the tags that the tracked
 * command classes pass to their bases, and OOSTA holds "Out Service".
 */
namespace Belvabex.ToolboxTouch.App.Core.Utilities.Constants
{
    public static class MvvmConstants
    {
        public static class Modules
        {
            public const string Profile = "Profile";
            public const string InService = "In Service";
            public const string OOSTA = "Out Service";
            public const string Tracker = "Tracker";
            public const string YardCheck = "Yard Check";

            public const string Shared = "Shared";
        }
    }
}
