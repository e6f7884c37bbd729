using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Model;
using Belvabex.ToolboxTouch.Domain.PerformanceTracking.Model;
using Belvabex.ToolboxTouch.Infrastructure.SqlLite;
using Belvabex.ToolboxTouch.Services;
using Belvabex.ToolboxTouch.Tests.Common;
using Xunit;

namespace Belvabex.ToolboxTouch.Tests.SqlLite
{
    /// <summary>
    /// Fleet data as the fleet screens, the upload and the down-sync keep it, and the tyre
    /// catalogue queries the pickers run, on the app's own SQLite file.
    /// </summary>
    public class FleetAndCatalogueRepositoryTests
    {
        private static FleetSqlLiteRepository NewFleetRepository() =>
            new FleetSqlLiteRepository(new AnalyticsService(), Fake.Of<IAccountService>());

        /// <summary>
        /// The upload job sends fleet data only when the fleet repository says something is
        /// pending: a fleet edited on the device, a visit made on the device (negative Id) or
        /// edited, a vehicle type edited. A downloaded fleet left as it was, or a vehicle type
        /// made on the device but not flagged, does not make an upload.
        /// </summary>
        [Theory]
        [InlineData("Fleet", 880101, true, true)]
        [InlineData("Fleet", 880102, false, false)]
        [InlineData("FleetVisit", -880103, false, true)]
        [InlineData("FleetVisit", 880104, true, true)]
        [InlineData("FleetVehicleType", 880105, true, true)]
        [InlineData("FleetVehicleType", -880106, false, false)]
        public async Task IsSyncUpRequired_OnlyChangesMadeOnTheDeviceAskForAnUpload(string kind, int id, bool isUpdated, bool pending)
        {
            var repository = NewFleetRepository();
            Assert.False(await repository.IsSyncUpRequiredAsync(), "pending fleet data left by an earlier test");

            try
            {
                switch (kind)
                {
                    case "Fleet":
                        Assert.True(await repository.SaveFleetLocallyAsync(new Fleet { Id = id, Name = "SqlTest fleet", IsUpdated = isUpdated }));
                        break;
                    case "FleetVisit":
                        Assert.True(await repository.SaveFleetVisitLocallyAsync(new FleetVisit { Id = id, FleetId = 880100, VisitDateTime = DateTime.UtcNow, IsUpdated = isUpdated }));
                        break;
                    default:
                        Assert.True(await repository.SaveFleetVehicleLocallyAsync(new FleetVehicleType { Id = id, FleetId = 880100, VehicleLayoutId = 1, IsUpdated = isUpdated }));
                        break;
                }

                Assert.Equal(pending, await repository.IsSyncUpRequiredAsync());
            }
            finally
            {
                await repository.DeleteFleetAsync(id);
                await repository.DeleteFleetVisitLocallyAsync(id);
                await repository.DeleteFleetVehicleAsync(id);
            }
        }

        /// <summary>
        /// A vehicle type added on the device with a layout not stored yet gets a local layout:
        /// local ids count down from -1 (so they never meet the server's positive ids) and each
        /// new one is one below the lowest; the vehicle type points at its layout. Deleting the
        /// vehicle type removes its local layout with it.
        /// </summary>
        [Fact]
        public async Task SaveFleetVehicleLocally_NewLayoutsGetLocalIdsCountingDown()
        {
            const int fleetId = 880200;
            var repository = NewFleetRepository();
            var first = new FleetVehicleType { Id = await repository.GetNextNewFleetVehicleTypeIdAsync(), FleetId = fleetId, VehicleLayoutId = 201, FleetVehicleLayout = new FleetVehicleLayout { FleetId = fleetId, VehicleLayoutId = 201 } };
            FleetVehicleType second = null;
            try
            {
                Assert.True(await repository.SaveFleetVehicleLocallyAsync(first));
                second = new FleetVehicleType { Id = await repository.GetNextNewFleetVehicleTypeIdAsync(), FleetId = fleetId, VehicleLayoutId = 202, FleetVehicleLayout = new FleetVehicleLayout { FleetId = fleetId, VehicleLayoutId = 202 } };
                Assert.True(await repository.SaveFleetVehicleLocallyAsync(second));

                var firstLayout = await repository.GetFleetVehicleLayoutByVehicleLayout(fleetId, 201);
                var secondLayout = await repository.GetFleetVehicleLayoutByVehicleLayout(fleetId, 202);
                Assert.True(firstLayout.Id < 0);
                Assert.Equal(firstLayout.Id - 1, secondLayout.Id);
                Assert.Equal(first.Id - 1, second.Id);
                Assert.Equal(secondLayout.Id, (await repository.GetAllFleetVehicleTypesAsync(fleetId)).Single(t => t.Id == second.Id).FleetVehicleLayoutId);
            }
            finally
            {
                await repository.DeleteFleetVehicleAsync(first.Id);
                if (second != null)
                    await repository.DeleteFleetVehicleAsync(second.Id);
            }

            Assert.Null(await repository.GetFleetVehicleLayoutByVehicleLayout(fleetId, 201));
            Assert.Null(await repository.GetFleetVehicleLayoutByVehicleLayout(fleetId, 202));
        }

        /// <summary>
        /// A fleet's incremental download of odometer readings is merged: a reading already kept
        /// is updated, a new one is added, and one the download does not carry stays.
        /// </summary>
        [Fact]
        public async Task SavePerformanceTrackingOdometerReadings_ADownloadIsMergedByIdNotReplaced()
        {
            var repository = NewFleetRepository();
            await repository.SavePerformanceTrackingOdometerReadings(new List<PerformanceTrackingOdometerReading>
            {
                new PerformanceTrackingOdometerReading { Id = 880301, IndividualVehicleId = 880300, Odometer = 1000 },
                new PerformanceTrackingOdometerReading { Id = 880302, IndividualVehicleId = 880300, Odometer = 2000 },
            }, false);

            await repository.SavePerformanceTrackingOdometerReadings(new List<PerformanceTrackingOdometerReading>
            {
                new PerformanceTrackingOdometerReading { Id = 880302, IndividualVehicleId = 880300, Odometer = 2500 },
                new PerformanceTrackingOdometerReading { Id = 880303, IndividualVehicleId = 880300, Odometer = 3000 },
            }, false);

            Assert.Equal(1000, (await repository.GetPerformanceTrackingOdometerReadingById(880301)).Odometer);
            Assert.Equal(2500, (await repository.GetPerformanceTrackingOdometerReadingById(880302)).Odometer);
            Assert.Equal(3000, (await repository.GetPerformanceTrackingOdometerReadingById(880303)).Odometer);
        }

        /// <summary>
        /// A meter replaced a day after the last reading of 10000: the old meter's estimated last
        /// value (11000) is what the day's limit of 2400 is measured on, not the new meter's 500.
        /// </summary>
        [Fact]
        public async Task OdometerSave_AReplacedMeterIsCheckedFromThePreviousReading()
        {
            var repository = new InspectionSqlLiteRepository(new PhotoSyncSqlLiteRepository());
            await repository.SaveOdometerReading(new OdometerReading { Id = -880501, IndividualVehicleId = 880500, DateTime = DateTime.Today.AddDays(-1), Odometer = 10000 });
            var replaced = new OdometerReading { Id = -880502, IndividualVehicleId = 880500, DateTime = DateTime.Today, Odometer = 500, IsReplaced = true, EstimatedOldReading = 11000 };

            Assert.Equal(OdometerReadingSaveStatus.Success, await repository.IsOdometerReadingValueValidForUpdateAsync(replaced));
            Assert.Equal(OdometerReadingSaveStatus.Success, await repository.IsOdometerReadingDeltaValidForUpdateAsync(replaced));
            replaced.EstimatedOldReading = 15000;
            Assert.Equal(OdometerReadingSaveStatus.TrackerEstimatedOdometerReadingLimitExceeded, await repository.IsOdometerReadingDeltaValidForUpdateAsync(replaced));
        }

        /// <summary>
        /// The tyre pickers list brands and patterns for a size through hand-written SQL that
        /// names columns; each runs on the tables the app creates itself (no "no such column")
        /// and gives an empty list when nothing matches.
        /// </summary>
        [Theory]
        [InlineData("NewTireBrands")]
        [InlineData("NewTirePatterns")]
        [InlineData("RetreadBrands")]
        [InlineData("RetreadPatterns")]
        public async Task CatalogueQueries_RunOnTheAppsOwnTables(string query)
        {
            var repository = new MasterSqlLiteRepository();
            var userId = Guid.NewGuid();
            var found = query switch
            {
                "NewTireBrands" => (await repository.GetNewTireBrandsBySizeAsync(880401, userId)).Count,
                "NewTirePatterns" => (await repository.GetNewTirePatternsByIdsAsync(880401, 880402, userId)).Count,
                "RetreadBrands" => (await repository.GetRetreadBrandsBySizeAsync(880401, userId)).Count,
                _ => (await repository.GetRetreadPatternsByIdsAsync(880401, 880402, userId)).Count,
            };

            Assert.Equal(0, found);
        }
    }
}
