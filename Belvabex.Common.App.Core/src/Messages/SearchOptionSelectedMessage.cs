/*
 * Messenger message carrying search selections. One constructor fills Helper; the other two fill
 * HelpersList, and one of those also sets pageType. Properties that the chosen constructor does
 * not set stay null, so subscribers must check which one is present.
 */
using MvvmCross.Plugin.Messenger;
using Belvabex.ToolboxTouch.Domain;
using System.Collections.Generic;

namespace Belvabex.Common.App.Core.Messages
{
    public class SearchOptionSelectedMessage : MvxMessage
    {
        public SearchOptionSelectedMessage(object sender, SearchViewHelper helper) : base(sender)
        {
            Helper = helper;
        }

        public SearchOptionSelectedMessage(object sender, List<SearchViewHelper> helpers) : base(sender)
        {
            HelpersList = helpers;
        }
        public SearchOptionSelectedMessage(object sender,string pageType, List<SearchViewHelper> helpers) : base(sender)
        {
            this.pageType = pageType;
            HelpersList = helpers;
        }

        public SearchViewHelper Helper { get; private set; }

        /// <summary>
        /// Unlike the other properties, this one has a public setter, so it can change after the
        /// message is built.
        /// </summary>
        public string pageType { get; set; }

        public List<SearchViewHelper> HelpersList { get; private set; }
    }
}
