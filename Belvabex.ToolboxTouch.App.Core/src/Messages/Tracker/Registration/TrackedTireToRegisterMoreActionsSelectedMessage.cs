/*
 * Messenger message whose sender is the tracked tire item that a more-actions selection refers to.
 */
using Belvabex.ToolboxTouch.App.Core.ViewModels.Tracker.Registration;
using MvvmCross.Plugin.Messenger;

namespace Belvabex.ToolboxTouch.App.Core.Messages.Tracker.Registration
{
    public class TrackedTireToRegisterMoreActionsSelectedMessage : MvxMessage
    {
        public readonly TrackedTireToRegisterItemModel TrackedTireToRegisterItemModel;

        public TrackedTireToRegisterMoreActionsSelectedMessage(object sender) : base(sender)
        {
            // Because of the as-cast, a sender of any other type leaves the field null, so
            // receivers must check it.
            TrackedTireToRegisterItemModel = sender as TrackedTireToRegisterItemModel;
        }
    }
}
