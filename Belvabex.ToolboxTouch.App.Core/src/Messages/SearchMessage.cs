/*
 * Messenger message whose sender, when it is a string, becomes SearchPageType; otherwise
 * SearchPageType stays null.
 */
using MvvmCross.Plugin.Messenger;

namespace Belvabex.ToolboxTouch.App.Core.Messages
{
    public class SearchMessage : MvxMessage
    {
        public SearchMessage(object sender) : base(sender)
        {
            if (sender is string)
            {
                SearchPageType = (string)sender;
            }
        }

        public string SearchPageType { get; set; }
    }
}
