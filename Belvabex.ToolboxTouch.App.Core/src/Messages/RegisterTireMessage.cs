/*
 * Messenger message carrying a page name and an on-save flag, both fixed at construction.
 */
using MvvmCross.Plugin.Messenger;

namespace Belvabex.ToolboxTouch.App.Core.Messages
{
    public class RegisterTireMessage : MvxMessage
    {
        public string PageName { get; private set; }
        public bool OnSave { get; private set; }

        public RegisterTireMessage(object sender, string pageName, bool onSave) : base(sender)
        {
            PageName = pageName;
            OnSave = onSave;
        }

    }
}
