/*
 * Messenger message carrying a user favourite that was added.
 */
using Belvabex.ToolboxTouch.Domain.Model;
using MvvmCross.Plugin.Messenger;

namespace Belvabex.ToolboxTouch.App.Core.Messages
{
    public class UserFavouriteAddedMessage : MvxMessage
    {
        public UserFavouriteAddedMessage(object sender, UserFavourite removedUserFavourite) : base(sender)
        {
            // The argument passed as removedUserFavourite is exposed as AddedUserFavourite.
            AddedUserFavourite = removedUserFavourite;
        }

        public UserFavourite AddedUserFavourite { get; private set; }
    }
}
