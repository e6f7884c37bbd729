/*
 * Messenger message whose sender is the NavigationPageName of the page where a value was added or
 * updated.
 */
using Belvabex.ToolboxTouch.Domain.Model;
using MvvmCross.Plugin.Messenger;

namespace Belvabex.ToolboxTouch.App.Core.Messages
{
    public class ValueAddorUpdatedMessage : MvxMessage
    {

        public ValueAddorUpdatedMessage(object sender) : base(sender)
        {
            // Direct cast: a non-null sender of any other type throws InvalidCastException at
            // construction.
            BasePage = (NavigationPageName)sender;
        }

        public NavigationPageName BasePage { get; set; }
    }
}
