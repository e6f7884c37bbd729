using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Belvabex.ToolboxTouch.Domain.Model;
using Belvabex.ToolboxTouch.Infrastructure.SqlLite;
using MvvmCross.Base;
using MvvmCross.IoC;
using Xunit;

namespace Belvabex.ToolboxTouch.Tests.SqlLite
{
    /// <summary>
    /// In-service ("untracked") inspections as the inspection screens save and open them and as
    /// the upload job finds them pending, on the app's own SQLite file.
    /// </summary>
    public class UntrackedInspectionRepositoryTests
    {
        /// <summary>
        /// A detail's MountingPositionCode setter, run also by SQLite-net when it loads a row,
        /// tells its listeners through the main-thread dispatcher the app's setup registers.
        /// </summary>
        public UntrackedInspectionRepositoryTests()
        {
            var provider = MvxIoCProvider.Initialize();
            if (!provider.CanResolve<IMvxMainThreadAsyncDispatcher>())
                provider.RegisterSingleton<IMvxMainThreadAsyncDispatcher>(new MvxMainThreadAsyncDispatcher());
        }

        private static UntrackedInspectionSqlLiteRepository NewRepository() =>
            new UntrackedInspectionSqlLiteRepository(new PhotoSyncSqlLiteRepository());

        /// <summary>
        /// The upload job sends inspections only when the repository says something is pending:
        /// an inspection made on the device (negative Id) or edited, a detail made on the device,
        /// or an inspection group made on the device that holds an inspection. Downloaded
        /// inspections and details left as they were, and a group with no inspection, do not.
        /// </summary>
        [Theory]
        [InlineData("group without inspection", -770101, null, null, false)]
        [InlineData("group with inspection", -770102, 770102, null, true)]
        [InlineData("downloaded inspection", null, 770103, null, false)]
        [InlineData("edited inspection", null, 770104, null, true)]
        [InlineData("new inspection", null, -770105, null, true)]
        [InlineData("new detail", null, 770106, -770106, true)]
        [InlineData("downloaded detail", null, 770107, 770107, false)]
        public async Task IsSyncUpRequired_OnlyWorkDoneOnTheDeviceAsksForAnUpload(string state, int? groupId, int? inspectionId, int? detailId, bool pending)
        {
            var repository = NewRepository();
            Assert.False(await repository.IsSyncUpRequiredAsync(), "pending inspections left by an earlier test");

            var group = groupId == null ? null : new UntrackedVehicleInspectionGroup { Id = groupId.Value, Date = DateTime.UtcNow, FleetDepotId = 770100 };
            var inspection = inspectionId == null ? null : new UntrackedInspection
            {
                Id = inspectionId.Value,
                IndividualVehicleId = 770100,
                InspectionDateTime = DateTime.UtcNow.Date,
                UntrackedVehicleInspectionGroupId = groupId,
                IsUpdated = state == "edited inspection",
                Details = detailId == null
                    ? new List<UntrackedInspectionDetail>()
                    : new List<UntrackedInspectionDetail> { new UntrackedInspectionDetail { Id = detailId.Value, UntrackedInspectionId = inspectionId.Value, MountingPositionCode = "1L" } },
            };
            try
            {
                if (group != null)
                    await repository.SaveUntrackedVehicleInspectionGroupAsync(group);
                if (inspection != null)
                    await repository.InsertUpdateInspectionAndDetails(new List<UntrackedInspection> { inspection });

                Assert.Equal(pending, await repository.IsSyncUpRequiredAsync());
            }
            finally
            {
                if (inspection != null)
                {
                    await repository.DeleteUntrackedInspectionDetails(inspection.Id);
                    await repository.DeleteUntrackedInspection(inspection);
                }
                if (group != null)
                    await repository.DeleteUntrackedVehicleInspectionGroup(group);
            }
        }

        /// <summary>
        /// An inspection saved on the device is the one the vehicle screen opens next: it is the
        /// vehicle's newest, kept as the day it was made, and it opens with each tyre's readings
        /// and suggested services. New inspections and their details get local ids counting down,
        /// and the saved inspection is pending for the upload job.
        /// </summary>
        [Fact]
        public async Task SaveInspection_TheVehicleScreenOpensTheSavedInspectionWithItsTyres()
        {
            const int vehicleId = 770200;
            var repository = NewRepository();
            var saved = new List<UntrackedInspection>();
            try
            {
                var earlier = new UntrackedInspection { Id = await repository.GetNextNewInspectionIdAsync(), IndividualVehicleId = vehicleId, InspectionDateTime = new DateTime(2024, 5, 1, 9, 0, 0) };
                saved.Add(earlier);
                Assert.True(await repository.SaveInspectionAsync(earlier));

                var id = await repository.GetNextNewInspectionIdAsync();
                Assert.True(earlier.Id < 0 && id == earlier.Id - 1);
                var inspection = new UntrackedInspection
                {
                    Id = id,
                    IndividualVehicleId = vehicleId,
                    InspectionDateTime = new DateTime(2024, 5, 2, 14, 35, 0),
                    Details = new List<UntrackedInspectionDetail>
                    {
                        new UntrackedInspectionDetail
                        {
                            UntrackedInspectionId = id, MountingPositionCode = "1L", Pressure = 8.5, RTD1 = 11,
                            SuggestedServices = new List<UntrackedInspectionDetailSuggestedServices> { new UntrackedInspectionDetailSuggestedServices { SuggestedService = 3 } },
                        },
                        new UntrackedInspectionDetail { UntrackedInspectionId = id, MountingPositionCode = "1R", Pressure = 9, RTD1 = 7 },
                    },
                };
                saved.Add(inspection);
                Assert.True(await repository.SaveInspectionAsync(inspection));

                var latest = await repository.GetLastUntrackedInspectionForInService(vehicleId);
                Assert.Equal(id, latest.Id);
                Assert.Equal(new DateTime(2024, 5, 2), latest.InspectionDateTime);

                var opened = await repository.GetInspectionAsync(id);
                var tyres = opened.Details.OrderBy(d => d.MountingPositionCode).ToList();
                Assert.Equal(new[] { "1L", "1R" }, tyres.Select(d => d.MountingPositionCode));
                Assert.Equal(new double?[] { 8.5, 9 }, tyres.Select(d => d.Pressure));
                Assert.Equal(new double?[] { 11, 7 }, tyres.Select(d => d.RTD1));
                Assert.True(tyres.All(d => d.Id < 0) && tyres[0].Id != tyres[1].Id);
                Assert.Equal((byte)3, Assert.Single(tyres[0].SuggestedServices).SuggestedService);
                Assert.Empty(tyres[1].SuggestedServices);

                Assert.Contains(id, (await repository.GetUntrackedInspectionByIsUpdated()).Select(i => i.Id));
                Assert.True(await repository.IsSyncUpRequiredAsync());
            }
            finally
            {
                foreach (var inspection in saved)
                {
                    await repository.DeleteUntrackedInspectionDetails(inspection.Id);
                    await repository.DeleteUntrackedInspection(inspection);
                }
                await repository.DeleteUntrackedInspectionInfo(vehicleId);
            }
        }

        /// <summary>
        /// A tyre photo taken in an inspection is queued once for the photo upload, however often
        /// the inspection is saved again, and the queued entry follows a changed photo.
        /// </summary>
        [Fact]
        public async Task SaveInspection_QueuesEachTyrePhotoOnceForTheUpload()
        {
            const int vehicleId = 770300;
            var repository = NewRepository();
            var photos = new PhotoSyncSqlLiteRepository();
            var detail = new UntrackedInspectionDetail { MountingPositionCode = "1L", ImagePath = "tyre-1.jpg" };
            var inspection = new UntrackedInspection
            {
                Id = await repository.GetNextNewInspectionIdAsync(), IndividualVehicleId = vehicleId, InspectionDateTime = DateTime.UtcNow,
                Details = new List<UntrackedInspectionDetail> { detail },
            };
            try
            {
                Assert.True(await repository.SaveInspectionAsync(inspection));
                detail.ImagePath = "tyre-2.jpg";
                Assert.True(await repository.SaveInspectionAsync(inspection));
                Assert.True(await repository.SaveInspectionAsync(inspection));

                var queued = (await photos.GetAllUnSyncPhotosAsync()).Where(p => p.TransactionSurrogateId == detail.SurrogateId);
                Assert.Equal("tyre-2.jpg", Assert.Single(queued).FileName);
            }
            finally
            {
                await photos.DeleteUnSyncPhotoByTransactionSurrogateIdAsync(detail.SurrogateId);
                await repository.DeleteUntrackedInspectionDetails(inspection.Id);
                await repository.DeleteUntrackedInspection(inspection);
                await repository.DeleteUntrackedInspectionInfo(vehicleId);
            }
        }
    }
}
