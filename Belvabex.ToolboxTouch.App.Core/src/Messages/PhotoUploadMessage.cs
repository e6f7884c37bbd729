/*
 * Messenger message carrying a transaction surrogate id, passed in at construction.
 */
using MvvmCross.Plugin.Messenger;

namespace Belvabex.ToolboxTouch.App.Core.Messages
{
    public class PhotoUploadMessage : MvxMessage
    {
        public string TransactionSurrogateId { get; set; }

        public PhotoUploadMessage(object sender, string TransactionSurrogateId) : base(sender)
        {
            this.TransactionSurrogateId = TransactionSurrogateId;
        }
    }
}
