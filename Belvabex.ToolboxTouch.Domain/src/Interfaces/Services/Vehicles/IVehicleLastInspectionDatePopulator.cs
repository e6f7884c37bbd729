/*
 * Contract for setting the last-inspection date-time text on a vehicle for a given user.
 */
namespace Belvabex.ToolboxTouch.Domain.Interfaces.Services.Vehicles;

using Model;
using Model.Interfaces;

public interface IVehicleLastInspectionDatePopulator
{
    void SetLastInspectionDateTimeText(User user, ILastInspectionDateTime vehicle);
}
