/*
 * Replaces tires on a vehicle by rewriting tracked-tire inspection records through the injected
 * services. A demount closes the tire's current inspection with the chosen status and mounts a
 * newly generated unknown tire at the same mounting position, reusing the removed tire's fitment
 * odometer reading. A rotation runs two passes over the updated models: every starting inspection
 * is saved as a returned rotation first, and only then is each moved tire mounted at its new
 * position with readings carried over from its previous inspection. The class keeps no state
 * beyond its service references.
 */
using System.Threading.Tasks;
using System.Linq;
using System.Collections.Generic;
using Belvabex.ToolboxTouch.Domain.Model;
using Belvabex.ToolboxTouch.Domain.Enums;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;

namespace Belvabex.ToolboxTouch.Services.Tracker
{
    public class TireMoveService : ITireMoveService
    {
        private readonly IUnknownTireService unknownTireService;
        private readonly ITrackedTireService trackedTireService;
        private readonly IInspectionService inspectionService;
        private readonly IAccountService accountService;
        private readonly IVehicleService vehicleService;

        public TireMoveService(IUnknownTireService unknownTireService, ITrackedTireService trackedTireService, IInspectionService inspectionService, IAccountService accountService, IVehicleService vehicleService)
        {
            this.unknownTireService = unknownTireService;
            this.trackedTireService = trackedTireService;
            this.inspectionService = inspectionService;
            this.accountService = accountService;
            this.vehicleService = vehicleService;
        }

        /// <summary>
        /// Works on the vehicle's inspection whose TrackedTireId matches the tire. That inspection
        /// is saved before the unknown tire is generated and mounted, so the old and new
        /// inspections share the same mounting position code and fitment odometer reading.
        /// </summary>
        public async Task DemountTireAndReplaceWithUnknownTire(int fleetId, Vehicle trackedTireVehicle, TrackedTireStatus trackedTireStatus, TrackedTire trackedTire)
        {
            var inspections = await inspectionService.GetTrackedTireInspectionsByIndividualVehicleIdAsync(trackedTireVehicle.Id);
            // Narrows the vehicle's inspections to the single record for this tire.
            var inspection = inspections.FirstOrDefault(insp => insp.TrackedTireId == trackedTire.Id);
            // Clears the last-inspection readings on the record being closed so none of them are
            // saved with the demount status.
            inspection.LastInspectionRtd1 = null;
            inspection.LastInspectionRtd2 = null;
            inspection.LastInspectionPressure = null;
            inspection.LastInspectionInaccessibleValve = null;
            // The status is stored as the enum's integer written as a string, so OnVehicle,
            // RepairedReturned and the passed status all go through the same int-to-string
            // conversion.
            inspection.TrackedTireStatusId = ((int)trackedTireStatus).ToString();
            // Despite the name, this gets the position's description text, which becomes part of
            // the generated unknown tire's number.
            var localizedMountingPositionDescription = await GetMountingPositionIdByCode(trackedTireVehicle.Id, inspection.MountingPositionCode);

            // The odometer reading taken at the removed tire's fitment is used both to save the
            // closed inspection and to mount the replacement.
            var odometer = await trackedTireService.GetOdometerReadingByIdAsync(inspection.FitmentOdometerReadingId);
            await inspectionService.SaveTrackedTiresInspectionAsync(odometer, inspection, true);

            var uknownTire = await unknownTireService.GenerateUnknownTire(fleetId, trackedTireVehicle, localizedMountingPositionDescription);
            await inspectionService.MountTireAsync(odometer, CreateTrackedTireInspectionBasedOnExistingInspectionWithTireMounted(inspection, uknownTire.Id));
        }

        /// <summary>
        /// Builds a fresh inspection for the mounted tire. Every fitment and last-inspection
        /// reading, the damage id and the comments are reset, and status is set to OnVehicle.
        /// Vehicle, mounting position, fitment odometer reading and the scan, cap and
        /// external-valve flags are taken from the existing inspection.
        /// </summary>
        private TrackedTireInspection CreateTrackedTireInspectionBasedOnExistingInspectionWithTireMounted(TrackedTireInspection existingInspection, int tireToMountId)
        {
            var newInspection = new TrackedTireInspection()
            {
                //do not copy existing id - very important!
                IndividualVehicleId = existingInspection.IndividualVehicleId,
                FitmentRtd1 = null,
                FitmentRtd2 = null,
                FitmentPressure = null,
                FitmentInaccessibleValve = false,
                LastInspectionPressure = null,
                LastInspectionRtd1 = null,
                LastInspectionRtd2 = null,
                LastInspectionInaccessibleValve = null,
                PrevLastInspectionRtd1 = null,
                PrevLastInspectionRtd2 = null,
                PrevlastInspectionPressure = null,
                MountingPositionCode = existingInspection.MountingPositionCode,
                FitmentOdometerReadingId = existingInspection.FitmentOdometerReadingId,
                FitmentDamageId = null,
                TrackedTireId = tireToMountId,
                TrackedTireStatusId = ((int)TrackedTireStatus.OnVehicle).ToString(),
                FitmentComment = null,
                LastInspectionComment = null,
                //not modified
                IsScanValid = existingInspection.IsScanValid,
                FitmentIsCapPresent = existingInspection.FitmentIsCapPresent,
                FitmentIsExtValve = existingInspection.FitmentIsExtValve,
            };

            return newInspection;
        }

        /// <summary>
        /// Looks up the layout position on the vehicle by code. It returns USDescription only when
        /// the user's country prefers the US description, and Description in every other case,
        /// including when no country is returned.
        /// </summary>
        private async Task<string> GetMountingPositionIdByCode(int vehicleId, string mountingPositionCode)
        {
            var mountingPosition = await vehicleService.GetVehicleLayoutMountingPositionAsync(vehicleId, mountingPositionCode);

            var country = await accountService.GetUserCountryAsync();
            // The null check covers both a missing country and a country with no preference, and
            // either one falls through to Description.
            if (country?.PreferredMountingPositionDesc != null && country.PreferredMountingPositionDesc == (byte)MountingPositionDesc.US)
            {
                return mountingPosition.USDescription;
            }
            else
            {
                return mountingPosition.Description;
            }
        }

        /// <summary>
        /// Only models flagged IsUpdated are processed. Each pass iterates the same filtered list,
        /// so the second pass can find a tire's previous position among the models the first pass
        /// already closed.
        /// </summary>
        public async Task RotateTires(OdometerReading odometerReading, List<TrackerTireRotationModel> tireRotationModels)
        {
            var updatedModels = tireRotationModels.Where(trm => trm.IsUpdated).ToList();

            foreach (var rotationModel in updatedModels)
            {
                // An Id of 0 marks a start position with no stored inspection, so there is nothing
                // to close for it.
                if (rotationModel.Start.Id != 0)
                {
                    TrackedTireInspection inspection = await inspectionService.GetTrackedTireInspectionsByIdAsync(rotationModel.Start.Id);
                    inspection.LastInspectionOdometerReadingId = odometerReading.Id;
                    inspection.LastInspectionDate = odometerReading.DateTime;
                    // The closed record takes this reading's id and date and is marked as a
                    // rotation with RepairedReturned status, rather than the status chosen in a
                    // demount.
                    inspection.TrackedTireStatusId = ((int)TrackedTireStatus.RepairedReturned).ToString();
                    inspection.IsRotation = true;
                    await inspectionService.SaveTrackedTiresInspectionAsync(odometerReading, inspection, false);
                }
            }
            // Mounts each tire at its new position, only after every starting inspection has been
            // saved in the loop above.
            foreach (var model in updatedModels)
            {
                if (model.End != null && model.IsTireMounted)
                {
                    // Finds where the End tire sat before the rotation. Single requires exactly
                    // one updated model whose Start holds that tire and throws if there are none
                    // or several.
                    var currentTireToUpdate = updatedModels.Single(m => m.Start.TrackedTireId == model.End.Id).Start;
                    //use current inspection if there is one
                    var hasCurrentInspection = currentTireToUpdate.LastInspectionOdometerReadingId.HasValue;

                    // When the previous position has a last-inspection reading id, its
                    // last-inspection values become the new fitment values. Otherwise its fitment
                    // values are copied. Nullable flags default to false via GetValueOrDefault.
                    // For example, if LastInspectionRtd1 is set on the old record, it becomes
                    // FitmentRtd1 at the new position.
                    var trackedInspection = new TrackedTireInspection()
                    {
                        IndividualVehicleId = odometerReading.IndividualVehicleId,
                        MountingPositionCode = model.Start.MountingPositionCode,
                        TrackedTireId = model.End.Id,
                        TrackedTire = model.End,
                        FitmentOdometerReadingId = odometerReading.Id,
                        FitmentRtd1 = hasCurrentInspection ? currentTireToUpdate.LastInspectionRtd1 : currentTireToUpdate.FitmentRtd1,
                        FitmentRtd2 = hasCurrentInspection ? currentTireToUpdate.LastInspectionRtd2 : currentTireToUpdate.FitmentRtd2,
                        FitmentPressure = hasCurrentInspection ? currentTireToUpdate.LastInspectionPressure : currentTireToUpdate.FitmentPressure,
                        FitmentDamageId = hasCurrentInspection ? currentTireToUpdate.LastInspectionDamageId : currentTireToUpdate.FitmentDamageId,
                        FitmentComment = hasCurrentInspection ? currentTireToUpdate.LastInspectionComment : currentTireToUpdate.FitmentComment,
                        FitmentInaccessibleValve = hasCurrentInspection ? currentTireToUpdate.LastInspectionInaccessibleValve.GetValueOrDefault() : currentTireToUpdate.FitmentInaccessibleValve,
                        FitmentIsCapPresent = hasCurrentInspection ? currentTireToUpdate.LastInspectionIsCapPresent.GetValueOrDefault() : currentTireToUpdate.FitmentIsCapPresent,
                        FitmentIsExtValve = hasCurrentInspection ? currentTireToUpdate.LastInspectionIsExtValve.GetValueOrDefault() : currentTireToUpdate.FitmentIsExtValve,
                        FitmentIsExtValveReplace = hasCurrentInspection ? currentTireToUpdate.LastInspectionIsExtValveReplace.GetValueOrDefault() : currentTireToUpdate.FitmentIsExtValveReplace,
                        FitmentIsReplace = hasCurrentInspection ? currentTireToUpdate.LastInspectionIsReplace.GetValueOrDefault() : currentTireToUpdate.FitmentIsReplace,
                        LastInspectionDate = odometerReading.DateTime,
                        TrackedTireStatusId = ((int)TrackedTireStatus.OnVehicle).ToString(),
                        IsRotation = true
                    };

                    // Mounts the tire at the position of model.Start, which is this model's start
                    // position, not the position the tire came from.
                    await inspectionService.MountTireAsync(odometerReading, trackedInspection);
                }
            }
        }
    }
}
