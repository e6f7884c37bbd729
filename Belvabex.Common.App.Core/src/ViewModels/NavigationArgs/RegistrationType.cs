/*
 * Lists the four registration modes carried in navigation arguments.
 */
namespace Belvabex.Common.App.Core.ViewModels.NavigationArgs
{
    public enum RegistrationType
    {
        AddNewForFleet,
        ForDepot,
        Copy,
        ForEdit
    }
}
