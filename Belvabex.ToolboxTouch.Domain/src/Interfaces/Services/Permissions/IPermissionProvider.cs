/*
 * Contract for checking and requesting a toolbox permission asynchronously, with both returning a
 * status, plus a query on whether a request rationale should be shown.
 */
namespace Belvabex.ToolboxTouch.Domain.Interfaces.Services.Permissions;

using Enums.Permissions;
using System.Threading.Tasks;

public interface IPermissionProvider
{
    Task<ToolboxPermissionStatus> CheckPermissionStatus(ToolboxPermission permission);

    Task<ToolboxPermissionStatus> RequestPermission(ToolboxPermission permission);

    Task<bool> ShouldShowRequestPermissionRationaleAsync();
}
