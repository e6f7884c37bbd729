/*
 * Declares two tire moves: demounting a tracked tire and putting an unknown tire in its place, and
 * rotating tires under one odometer reading.
 */
using Belvabex.ToolboxTouch.Domain.Model;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Belvabex.ToolboxTouch.Domain.Interfaces.Services
{
    public interface ITireMoveService
    {
        Task DemountTireAndReplaceWithUnknownTire(int fleetId, Vehicle trackedTireVehicle,
            TrackedTireStatus trackedTireStatus, TrackedTire trackedTire);

        /// <summary>
        /// All rotations in the list share the one odometer reading.
        /// </summary>
        Task RotateTires(OdometerReading odometerReading, List<TrackerTireRotationModel> tireRotationModels);
    }
}
