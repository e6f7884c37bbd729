/*
 * Messenger message requesting a detail page with a header, an optional title and an optional
 * parameter; the values are fixed once constructed.
 */
using MvvmCross.Plugin.Messenger;

namespace Belvabex.ToolboxTouch.App.Core.Messages
{
    public class PageDetailMessage : MvxMessage
    {
        public PageDetailMessage(object sender, string header, string title = null, object parameter = null):base(sender)
        {
            Header = header;
            Title = title;
            Parameter = parameter;
        }
        /// <summary>
        /// A bool as the fourth argument selects this overload; without it, true would be boxed
        /// into the first constructor's parameter.
        /// </summary>
        public PageDetailMessage(object sender, string header, string title, bool tirematicsEquipped, object parameter = null) : base(sender)
        {
            Header = header;
            Title = title;
            Parameter = parameter;
            TirematicsEquipped = tirematicsEquipped;
        }

        public string Header { get; private set; }
        public string Title { get; private set; }
        /// <summary>
        /// Always false when the first constructor is used.
        /// </summary>
        public bool TirematicsEquipped { get; private set; }
        public object Parameter { get; private set; }
    }
}
