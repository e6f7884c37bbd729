/*
 * Turns any model object into an ISelectable, and builds placeholder selectables from plain text.
 */
using Belvabex.Common.App.Core.ViewModels.Selection.Models;

namespace Belvabex.Common.App.Core.ViewModels.Selection
{
    public interface ISelectableObjectFactory
    {
        ISelectable Build(object modelToRebuild);

        PlaceholderSelectable BuildPlaceholderSelectable(string placeholderText);
    }
}
