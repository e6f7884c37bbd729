/*
 * Messenger message carrying a user favourite that was removed, fixed at construction.
 */
using Belvabex.ToolboxTouch.Domain.Model;
using MvvmCross.Plugin.Messenger;

namespace Belvabex.ToolboxTouch.App.Core.Messages
{
    public class UserFavouriteRemovedMessage : MvxMessage
    {
        public UserFavouriteRemovedMessage(object sender, UserFavourite removedUserFavourite) : base(sender)
        {
            RemovedUserFavourite = removedUserFavourite;
        }

        public UserFavourite RemovedUserFavourite { get; private set; }
    }
}
