using System;
using System.Linq;
using System.Threading.Tasks;

using Belvabex.ToolboxTouch.App.Core.ViewModels;
using Belvabex.ToolboxTouch.App.Core.ViewModels.NavigationArgs;
using Belvabex.ToolboxTouch.App.Core.ViewModels.Report;
using Belvabex.ToolboxTouch.App.Core.ViewModels.UntrackedInspections;

using MvvmCross;
using MvvmCross.Commands;

using Server;

using Xunit;

using static Belvabex.ToolboxTouch.Tests.Program.ProgramFixture;

namespace Belvabex.ToolboxTouch.Tests.Program
{
    /// <summary>
    /// Reports as the user sends them: the in-service tyre maintenance e-mail of a depot of the Demo Fleet.
    /// </summary>
    [Collection(ProgramCollection.Name)]
    public class ReportTests
    {
        readonly ProgramFixture program;

        public ReportTests(ProgramFixture program) => this.program = program;

        /// <summary>
        /// The Demo Fleet's first depot on the In Service tab, and its vehicle list once the vehicle summary of
        /// TRK-001 has saved a new inspection there (so the report has an inspection date and data to upload).
        /// </summary>
        async Task<(DepotsPageViewModel, UntrackedInspectionVehiclesViewModel)> DepotWithNewInspectionAsync(string comment)
        {
            await program.SignInAsync();
            var fleet = (await program.ScreenAsync<FleetsPageViewModel>()).Fleets.Single(f => f.Name == "Demo Fleet");
            var depots = Mvx.IoCProvider.IoCConstruct<DepotsPageViewModel>();
            depots.Prepare(DepotNavigationArgs.ForUntrachedInspection(fleet.Id));
            await depots.Initialize();
            _ = depots.DepotsNavigationCommand.ExecuteAsync(depots.DepotsColl.First());
            var vehicles = await program.ScreenAsync<UntrackedInspectionVehiclesViewModel>();
            await WaitForAsync(() => !vehicles.IsLoading && vehicles.Vehicles?.Count > 0, "the depot's vehicles");
            var selected = vehicles.VehicleSelectedCommand.ExecuteAsync(vehicles.Vehicles.OfType<UntrackedInspectionVehicleViewModel>().Single(v => v.MainText == "TRK-001"));
            var summary = await program.ScreenAsync<UntrackedInspectionVehicleSummaryViewModel>();
            await summary.InitializeTask.Task;
            _ = summary.CreateInspectionCommand.ExecuteAsync();
            var page = await program.ScreenAsync<UntrackedInspectionPageViewModel>();
            await page.InitializeTask.Task;
            page.Comment = comment;
            page.InspectionDateTime ??= DateTime.Today.AddDays(-new Random().Next(30, 3000));
            await page.MoveNextCommand.ExecuteAsync();
            var details = await program.ScreenAsync<UntrackedInspectionDetailsViewModel>();
            await WaitForAsync(() => !details.IsLoading && details.UntrackedInspectionDetail != null && details.CurrentPositionCode != null, "the inspection details");
            details.StrRTD1 = "3";
            details.SaveInspectionCommand.Execute();
            await WaitForAsync(() => !program.Presenter.Shown.Any(s => s.ViewModel == details), "the details screen closing after the save");
            await ((IMvxAsyncCommand)summary.GoBackCommand).ExecuteAsync();
            await selected; // the list rebuilds the vehicle's row once its summary has closed
            return (depots, vehicles);
        }

        /// <summary>
        /// On the depot's vehicle list, "Upload and send immediate actions" opens the report; the user picks two
        /// contacts as recipients in the contact list and sends it. The unsent inspection goes up first, then the
        /// e-mail request.
        /// </summary>
        [Fact]
        public async Task TyreMaintenanceReport_IsUploadedAndSentToTheChosenContacts()
        {
            var comment = "report " + Guid.NewGuid().ToString("N").Substring(0, 8);
            var (depots, vehicles) = await DepotWithNewInspectionAsync(comment);
            program.Answer = dialog => dialog.Items?.Count == 4 ? 2 : ProgramFixture.DefaultAnswer(dialog);
            try
            {
                _ = vehicles.MoreOptionsCommand.ExecuteAsync();
                var report = await program.ScreenAsync<UntrackedInspectionVehiclesReportViewModel>();
                // The user taps the recipients' field once the report is up with its date and contacts.
                await WaitForAsync(() => report.SelectedDate != null && report.FleetContactWithEmails?.Count > 0
                    && program.Presenter.Shown.Last(s => s.ViewModel == report).View is AndroidX.Fragment.App.Fragment { IsResumed: true }, "the report's date and contacts");
                _ = report.SearchCommand.ExecuteAsync("TO");
                var search = await program.ScreenAsync<SearchWithAddViewModel>();
                // As SearchWithAddView does: each tapped row toggles its IsSelected, and collapsing the search
                // box hands the whole list back when the list is multi-select.
                foreach (var email in new[] { "sam.carter@example.com", "jo.lee@example.com" })
                {
                    var row = search.CollectionList.Single(c => c.AdditionalKey == email);
                    row.IsSelected = !row.IsSelected;
                }
                if (search.CollectionList.Any() && search.MultiSelect)
                    await search.DoSelectValue(search.CollectionList);
                await WaitForAsync(() => report.SelectedFleetContactWithEmail?.Contains("jo.lee@example.com") == true && report.SelectedFleetContactWithEmail.Contains("sam.carter@example.com"), "the picked recipients on the report");
                await report.SendEmailCommand.ExecuteAsync();
            }
            finally
            {
                program.Answer = ProgramFixture.DefaultAnswer;
            }

            var sent = program.Server.Store.Items("TireMaintenanceEmail_Param").Last();
            Assert.Equal("jo.lee@example.com, sam.carter@example.com", DataStore.Text(sent["To"]));
            Assert.Equal(depots.DepotsColl.First().Id.ToString(), DataStore.Text(sent["SelectedDepotListId"]));
            Assert.Equal(DataStore.Text(sent["ResourceString"]), DataStore.Text(sent["FullName"]));
            Assert.Contains(program.Server.Store.Items("UntrackedInspection"), i => DataStore.Text(i["Comment"]) == comment);
            await vehicles.GoBackCommand.ExecuteAsync();
        }
    }
}
