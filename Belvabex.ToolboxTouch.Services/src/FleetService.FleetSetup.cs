/*
 * Saves fleet vehicle types, reads a fleet's country tread depth and pressure units, and adds
 * fleet vehicle defaults, using a local SQLite repository and an HTTP repository. A vehicle type
 * with a negative Id is first checked for a local duplicate. It is then sent to the server when
 * the platform reports a network connection, and saved locally afterwards unless the server
 * reports a failed update. Offline saves get IsUpdated set to true, and a successful server save
 * sets it back to false.
 */
using System;
using System.Threading.Tasks;
using Belvabex.ToolboxTouch.Domain.Exceptions;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Model;

namespace Belvabex.ToolboxTouch.Services
{
    public partial class FleetService
    {
        #region Fleet Vehicle
        public async Task<(SaveError.SaveStatus saveStatus, FleetVehicleType fleetVehicle)> AddOrUpdateFleetVehicleType(
            FleetVehicleType fleetVehicle)
        {
            (var status, var newFleetVehicle) = (SaveError.SaveStatus.UpdatedLocally, new FleetVehicleType());

            // Null input returns UpdatedLocally with null and saves nothing.
            if (fleetVehicle is null) return (status, fleetVehicle);

            // A negative Id marks a record that has no server Id yet, so only new records are
            // checked for duplicates.
            if (fleetVehicle.Id < 0)
            {
                if (await fleetSqlLiteRepository.CheckDuplicateFleetVehicle(fleetVehicle) != null)
                    throw new DuplicateRecordException();
            }

            if (await platformService.IsConnectedToNetwork())
            {
                (status, newFleetVehicle) = await fleetHttpRepository.AddOrUpdateFleetVehicleType(fleetVehicle);
                // A failed server update returns at once, so the record is not saved locally.
                if (status == SaveError.SaveStatus.FailedToUpdate) return (status, newFleetVehicle);
                if (newFleetVehicle != null)
                {
                    // The temporary negative Id is replaced locally by the server's Id, and its
                    // old row is deleted, before the record is re-saved under the new Id.
                    if (fleetVehicle.Id < 0)
                    {
                        await fleetSqlLiteRepository.ReplaceNewWithActualFleetVehicleTypeIdAsync(fleetVehicle.Id,
                            newFleetVehicle.Id);
                        await fleetSqlLiteRepository.DeleteFleetVehicleAsync(fleetVehicle.Id);

                        fleetVehicle.Id = newFleetVehicle.Id;
                    }

                    fleetVehicle.LastUpdateBy = newFleetVehicle.LastUpdateBy;
                    fleetVehicle.LastUpdateDateTime = newFleetVehicle.LastUpdateDateTime.ToUniversalTime();
                    fleetVehicle.CreatedBy = newFleetVehicle.CreatedBy;
                    fleetVehicle.CreatedDateTime = newFleetVehicle.CreatedDateTime;
                    fleetVehicle.IsUpdated = false;
                }
            }
            else
            {
                // IsUpdated records that this change has not reached the server.
                fleetVehicle.IsUpdated = true;
                fleetVehicle.LastUpdateBy = accountService.CurrentUser.UserName;
                fleetVehicle.LastUpdateDateTime = DateTime.Now;
                if (fleetVehicle.Id < 0)
                {
                    fleetVehicle.CreatedBy = accountService.CurrentUser.UserName;
                    fleetVehicle.CreatedDateTime = DateTime.Now;
                }
            }

            await fleetSqlLiteRepository.SaveFleetVehicleLocallyAsync(fleetVehicle);

            return (status, fleetVehicle);
        }

        #endregion

        #region Fleet Setting

        public async Task<Domain.Model.TreadDepthUnit> GetCountryTreadDepthUnitByFleetIdAsync(int fleetId)
        {
            // The stored value is cast straight to the domain enum without a range check.
            return (Domain.Model.TreadDepthUnit) await fleetSqlLiteRepository.GetCountryTreadDepthUnitByFleetIdAsync(fleetId);
        }

        public async Task<Domain.Model.PressureUnit> GetCountryPressureUnitByFleetIdAsync(int fleetId)
        {
            return (Domain.Model.PressureUnit) await fleetSqlLiteRepository.GetCountryPressureUnitByFleetIdAsync(fleetId);
        }

        #endregion

        #region Fleet Setup

        public async Task<(Domain.Model.SaveError.SaveStatus saveStatus, Domain.Model.FleetVehicleDefault policy)>
            AddFleetVehicleDefault(Domain.Model.FleetVehicleDefault policy, int fleetId)
        {
            try
            {
                return await fleetHttpRepository.AddFleetVehicleDefault(policy, fleetId);
            }
            catch (Exception e)
            {
                // Any exception from the server call is tracked and returned as FailedToUpdate
                // with a null policy instead of being rethrown.
                analyticsService.TrackError(e);
                return (Domain.Model.SaveError.SaveStatus.FailedToUpdate, null);
            }
        }
        #endregion
    }
}
