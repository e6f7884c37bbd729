/*
 * Pairs a label with the Action to run when it is chosen, plus an optional Id object. The
 * two-argument constructor passes a null Id, and the parameterless one leaves all three properties
 * null.
 */
using System;

namespace Belvabex.ToolboxTouch.Domain.Helpers
{
    public class DialogCommand
    {

        public DialogCommand()
        {
        }

        public DialogCommand(string label, Action invoked)
            : this(null, label, invoked)
        {
        }

        public DialogCommand(object Id, string label, Action invoked)
        {
            this.Id = Id;
            this.Label = label;
            this.Invoked = invoked;
        }

        public object Id { get; set; }

        public string Label { get; set; }

        public Action Invoked { get; set; }
    }
}
