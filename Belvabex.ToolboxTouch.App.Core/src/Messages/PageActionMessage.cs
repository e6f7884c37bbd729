/*
 * Messenger message carrying page action parameters (header, search value, fleet and date range),
 * all settable after construction.
 */
using Belvabex.ToolboxTouch.Domain.Model;
using MvvmCross.Plugin.Messenger;
using System;

namespace Belvabex.ToolboxTouch.App.Core.Messages
{
    public class PageActionMessage : MvxMessage
    {

        public PageActionMessage(object sender, string header) : base(sender)
        {
            Header = header;
        }

        public PageActionMessage(object sender) : base(sender)
        {

        }

        public string Header { get; set; }
        public string SearchValue { get; set; }

        public FleetModel FleetObj { get; set; }

        /// <summary>
        /// DateFrom and DateTo both default to DateTime.MinValue unless assigned.
        /// </summary>
        public DateTime DateFrom { get; set; }

        public DateTime DateTo { get; set; }
    }

}
