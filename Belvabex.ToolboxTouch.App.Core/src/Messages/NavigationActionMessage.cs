/*
 * Messenger message carrying a navigation header and an action string.
 */
using MvvmCross.Plugin.Messenger;
using System;

namespace Belvabex.ToolboxTouch.App.Core.Messages
{
    public class NavigationActionMessage : MvxMessage
    {
        public NavigationActionMessage(object sender, string header) : base(sender)
        {
            Header = header;
        }

        /// <summary>
        /// Leaves Header null. Action is only ever set through its property, whichever constructor
        /// is used.
        /// </summary>
        public NavigationActionMessage(object sender) : base(sender)
        {

        }
        public string Header { get; set; }
        public string Action { get; set; }
    }
}
