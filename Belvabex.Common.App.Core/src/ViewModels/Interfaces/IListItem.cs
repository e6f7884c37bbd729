/*
 * Exposes one read-only text, which IVehicleLayoutUserControlViewModel inherits.
 */
namespace Belvabex.Common.App.Core.ViewModels.Interfaces
{
    public interface IListItem
    {
        string MainText { get; }
    }
}
