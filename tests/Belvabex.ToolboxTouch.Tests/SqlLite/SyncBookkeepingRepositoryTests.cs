using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using Belvabex.ToolboxTouch.Domain.Enums;
using Belvabex.ToolboxTouch.Domain.Model;
using Belvabex.ToolboxTouch.Infrastructure.SqlLite;
using Xunit;

namespace Belvabex.ToolboxTouch.Tests.SqlLite
{
    /// <summary>
    /// What the start-up, login, upload and download jobs keep in the app's own SQLite file
    /// (Personal/data.sqlite3 under the test run's fresh HOME), through the repositories they use.
    /// </summary>
    public class SyncBookkeepingRepositoryTests
    {
        /// <summary>
        /// The start-up and the sync screen resume an upload only while its log is open
        /// (Initialize, Accept or Processing); once the log is closed (Processed here) it is no
        /// longer found and the start-up goes on. With no open log the lookup gives null, it does
        /// not throw (a throw there made the start-up retry for ever). Closing rewrites the same
        /// log rather than adding a second one.
        /// </summary>
        [Theory]
        [InlineData(UpSyncLogStatus.Initialize, true)]
        [InlineData(UpSyncLogStatus.Accept, true)]
        [InlineData(UpSyncLogStatus.Processing, true)]
        [InlineData(UpSyncLogStatus.Failed, false)]
        [InlineData(UpSyncLogStatus.WebNotReceive, false)]
        public async Task UpSyncLog_AnUploadIsResumedOnlyWhileItsLogIsOpen(UpSyncLogStatus status, bool open)
        {
            var repository = new UpSyncLogSqlLiteRepository();
            Assert.Null(await repository.GetUpSyncLogByProcessing());

            var log = new UpSyncLog { Id = Guid.NewGuid(), Status = status.ToString(), LastSyncInitiated = DateTime.UtcNow };
            log.FileName = log.Id + ".json";
            try
            {
                await repository.InsertOrUpdateUpSyncLog(log);
                Assert.Equal(open ? log.Id : (Guid?)null, (await repository.GetUpSyncLogByProcessing())?.Id);
            }
            finally
            {
                log.Status = UpSyncLogStatus.Processed.ToString();
                await repository.InsertOrUpdateUpSyncLog(log);
            }

            Assert.Null(await repository.GetUpSyncLogByProcessing());
            Assert.Equal(UpSyncLogStatus.Processed.ToString(), (await repository.GetUpSyncLogById(log.Id)).Status);
        }

        /// <summary>
        /// The down-sync asks the server for what changed since the time kept for a table: none
        /// kept (empty, never null) means a full download; after a download the time of now (UTC,
        /// in the server's yyyy-MM-dd HH:mm:ss.fff form) or the given one is kept, and the next
        /// download moves that same row on.
        /// </summary>
        [Theory]
        [InlineData(null)]
        [InlineData("2024-03-05 07:08:09.123")]
        public async Task IncrementalSync_TheNextDownloadAsksFromTheTimeKeptForTheTable(string given)
        {
            var repository = new IncrementalSyncSqlLiteRepository();
            var table = "SqlTest" + Guid.NewGuid().ToString("N");
            Assert.Equal(string.Empty, await repository.GetLastDownloadByTableName(table));

            var before = DateTime.UtcNow;
            await repository.UpdateLastDownloadByTableName(table, given);
            var kept = await repository.GetLastDownloadByTableName(table);
            if (given != null)
            {
                Assert.Equal(given, kept);
            }
            else
            {
                var time = DateTime.ParseExact(kept, "yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
                Assert.InRange(time, before.AddSeconds(-1), DateTime.UtcNow.AddSeconds(1));
            }

            await repository.UpdateLastDownloadByTableName(table, "2030-01-01 00:00:00.000");
            Assert.Equal("2030-01-01 00:00:00.000", await repository.GetLastDownloadByTableName(table));
            Assert.Single(await repository.GetAllTrackedTireFleetId(table));
        }

        /// <summary>
        /// After a tracker upload (or a failed one) the upload job clears the tracker rows made on
        /// the device (negative Id), so they are not sent again: a local other cost goes with them,
        /// while one holding a server Id stays.
        /// </summary>
        [Fact]
        public async Task TrackerClear_LocalOtherCostsGoAndDownloadedOnesStay()
        {
            var repository = new TrackedTireSqlLiteRepository();
            try
            {
                Assert.True(await repository.SaveTrackedTireOtherCostLocallyAsync(new TrackedTireOtherCost { Id = -880401, TrackedTireId = -880400, Description = "SqlTest local", IsUpdated = true }));
                Assert.True(await repository.SaveTrackedTireOtherCostLocallyAsync(new TrackedTireOtherCost { Id = 880402, TrackedTireId = 880400, Description = "SqlTest downloaded" }));

                await repository.DeleteTrackerLocalRecords();

                Assert.Null(await repository.GetTrackedTireOtherCostByIdAsync(-880401));
                Assert.DoesNotContain(await repository.GetLocalUpdatedTrackedTireOthetCost(), c => c.Id == -880401);
                Assert.NotNull(await repository.GetTrackedTireOtherCostByIdAsync(880402));
            }
            finally
            {
                await repository.DeleteTrackedTireOtherCostLocallyAsync(-880401);
                await repository.DeleteTrackedTireOtherCostLocallyAsync(880402);
            }
        }

        /// <summary>
        /// The download job stores a fleet's other costs in one insert on its first download: the
        /// other costs of a fleet downloaded before stay.
        /// </summary>
        [Fact]
        public async Task OtherCostDownload_ASecondFleetKeepsTheFirstFleetsCosts()
        {
            var repository = new TrackedTireSqlLiteRepository();
            try
            {
                await repository.InsertAllTrackedTireOtherCost(new List<TrackedTireOtherCost> { new() { Id = 880403, TrackedTireId = 880400, Description = "SqlTest fleet A" } });
                await repository.InsertAllTrackedTireOtherCost(new List<TrackedTireOtherCost> { new() { Id = 880404, TrackedTireId = 880410, Description = "SqlTest fleet B" } });

                Assert.NotNull(await repository.GetTrackedTireOtherCostByIdAsync(880403));
            }
            finally
            {
                await repository.DeleteTrackedTireOtherCostLocallyAsync(880403);
                await repository.DeleteTrackedTireOtherCostLocallyAsync(880404);
            }
        }

        /// <summary>
        /// The login job stores the user by replacing the User table, so the app reads back the
        /// one who logged in last, not an earlier one; the profile screen's save then finds that
        /// user by name whatever the case and keeps the settings, and a user not stored is not
        /// saved.
        /// </summary>
        [Fact]
        public async Task Account_TheUserLoggedInLastIsTheStoredOneAndTheirSettingsAreSaved()
        {
            var repository = new AccountSqlLiteRepository();
            var previous = await repository.GetUserAsync();
            try
            {
                Assert.True(await repository.LoginAsync(new User { UserId = Guid.NewGuid(), UserName = "first.sqltest@example.org", FirstName = "First" }));
                var second = new User { UserId = Guid.NewGuid(), UserName = "Second.SqlTest@example.org", FirstName = "Second", LanguageCode = "en-US", PressureUnit = 1 };
                Assert.True(await repository.LoginAsync(second));

                var stored = await repository.GetUserAsync();
                Assert.Equal(second.UserId, stored.UserId);
                Assert.Equal("Second", stored.FirstName);

                stored.UserName = "second.sqltest@EXAMPLE.org";
                stored.FirstName = "Changed";
                stored.PressureUnit = 3;
                Assert.True(await repository.SaveUserAsync(stored));
                stored = await repository.GetUserAsync();
                Assert.Equal((second.UserId, second.UserName, "Changed", (byte)3), (stored.UserId, stored.UserName, stored.FirstName, stored.PressureUnit));

                Assert.False(await repository.SaveUserAsync(new User { UserName = "first.sqltest@example.org", FirstName = "Gone" }));
            }
            finally
            {
                if (previous != null)
                    await repository.LoginAsync(previous);
                else
                    await repository.SqlConnection.DeleteAllAsync<User>();
            }
        }
    }
}
