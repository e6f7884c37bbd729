/*
 * Describes a selectable item: inherited display text, extra text, an optional id and a settable
 * selection flag.
 */
namespace Belvabex.Common.App.Core.ViewModels.Selection.Models
{
    using ToolboxTouch.Domain.Model.Interfaces;

    public interface ISelectable : IHasDisplayText
    {
        string AdditionalText { get; }

        int? Id { get; }

        bool IsSelected { get; set; }

        string ImagePlaceholder { get; set; }
    }
}
