/*
 * Messenger message with an optional Header from the constructor and an Action that only its
 * public setter fills; both are null by default.
 */
using MvvmCross.Plugin.Messenger;

namespace Belvabex.Common.App.Core.Messages
{
    public class UIActionMessage : MvxMessage
    {
        public UIActionMessage(object sender, string header) : base(sender)
        {
            Header = header;
        }
        public UIActionMessage(object sender) : base(sender)
        {

        }

        public string Header { get; set; }

        public string Action { get; set; }
    }
}
