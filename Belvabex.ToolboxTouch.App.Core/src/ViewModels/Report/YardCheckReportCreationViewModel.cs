/*
 * Lets the user email a yard check report, choosing either an immediate-actions-only report or a
 * full report. Prepare stores the navigation args and Initialize builds the two report types and
 * preselects one, so both must run before Send. Send then does one of three things: it shows a
 * dialog, sends the report directly for a locked survey, or first navigates to SyncPageViewModel
 * with the request. On the sync path the group id can be replaced from a session key shared by the
 * sync methods and GenerateYardCheckReportParameter. The page closes after a successful send,
 * after any sync attempt, or when it reappears after a successful send.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Xamarin.Essentials;
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using MvvmCross.Navigation;
using Belvabex.Common.App.Core.Utilities;
using Belvabex.Common.App.Core.ViewModels.Selection.Models;
using Belvabex.ToolboxTouch.Domain.Model.Report;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.App.Core.ViewModels.NavigationArgs;
using Belvabex.ToolboxTouch.Domain.Enums;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels.Report
{
    public class YardCheckReportCreationViewModel : MvxViewModel<YardCheckReportCreationArgs>
    {
        /// <summary>
        /// Id of the full report entry; the only other entry, immediate actions, uses 2.
        /// </summary>
        private const int FULL_REPORT_ID = 1;

        private readonly IMvxNavigationService navigationService;
        private readonly IReportGenerator reportGenerator;
        private readonly IResourceLoader resourceLoader;
        private readonly IAccountService accountService;
        private readonly IDialogManager dialogManager;
        private readonly ISessionService sessionService;

        private YardCheckReportCreationArgs navigationParameter;
        private string email;
        /// <summary>
        /// Set by either sync path from the sync page's result.
        /// </summary>
        private bool? wasSyncSuccessful;
        /// <summary>
        /// Set only by SendYardCheckReport; ViewAppeared checks it to decide whether to close the
        /// page.
        /// </summary>
        private bool isReportSendSuccessful;
        private ISelectable selectedItem;

        public YardCheckReportCreationViewModel(
            IMvxNavigationService navigationService,
            IReportGenerator reportGenerator,
            IResourceLoader resourceLoader,
            IAccountService accountService,
            IDialogManager dialogManager,
            ISessionService sessionService)
        {
            this.navigationService = navigationService;
            this.reportGenerator = reportGenerator;
            this.resourceLoader = resourceLoader;
            this.accountService = accountService;
            this.dialogManager = dialogManager;
            this.sessionService = sessionService;

            this.SendCommand = new MvxAsyncCommand(this.Send);
            this.CloseViewCommand = new MvxAsyncCommand(this.CloseView);
        }

        public override void Prepare(YardCheckReportCreationArgs parameter)
        {
            this.navigationParameter = parameter;
        }

        public override async Task Initialize()
        {
            await base.Initialize();

            this.ReportTypes = GetReportTypes();

            // With immediate actions pending, the first non-full entry (Id 2) is preselected;
            // otherwise the full report is. FirstOrDefault finds a match either way, because
            // GetReportTypes always builds both entries.
            this.SelectedItem = this.navigationParameter.HasImmediateActions
                ? this.ReportTypes.FirstOrDefault(x => x.Id != FULL_REPORT_ID) // Immediate action
                : this.ReportTypes.FirstOrDefault(x => x.Id == FULL_REPORT_ID); // Full report

            // Created in Initialize rather than in the constructor, so it is null until Initialize
            // has run.
            this.ReportTypeSelectedCommand = new MvxCommand<ISelectable>(HandleReportItemSelected);
        }

        public string PageTitle => this.resourceLoader.GetString("SendReport");
        public string RecipientLabelText => this.resourceLoader.GetString("Email");
        public string CancelButtonText => this.resourceLoader.GetString("Cancel");
        public string SendButtonText => this.resourceLoader.GetString("Send");
        public bool CanSendReport => this.CanSend();
        public string ReportTypeTitle => this.resourceLoader.GetString("ReportType");
        public IMvxAsyncCommand SendCommand { get; set; }
        public IMvxAsyncCommand CloseViewCommand { get; set; }

        public string Email
        {
            get => this.email;
            set
            {
                this.SetProperty(ref this.email, value);
                // CanSendReport is derived from Email, so bindings must be told it changed
                // whenever Email changes.
                RaisePropertyChanged("CanSendReport");
            }
        }

        public MvxObservableCollection<ISelectable> ReportTypes { get; private set; }

        public ISelectable SelectedItem
        {
            get => this.selectedItem;
            set
            {
                // Null is ignored, which keeps the previous selection.
                if (value == null) return;

                // Clears every entry's flag before marking the new one, so exactly one entry shows
                // as selected.
                this.ReportTypes.ToList().ForEach(x => x.IsSelected = false);
                value.IsSelected = true;
                SetProperty(ref this.selectedItem, value);
            }
        }

        public IMvxCommand<ISelectable> ReportTypeSelectedCommand { get; private set; }

        public IEnumerable<string> SplitEmails => this.Email.Split(this.EmailDelimiterList).Select(address => address.Trim());

        private char[] EmailDelimiterList => new[] { ',', ':', ';', '|' };

        private async Task CloseView()
        {
            await this.navigationService.Close(this);
        }

        public override async void ViewAppeared()
        {
            base.ViewAppeared();

            // Only a successful direct send sets the flag, so the page closes itself when it
            // becomes visible again after such a send.
            if (this.isReportSendSuccessful)
            {
                await CloseViewOnResume();
            }
        }

        private async Task CloseViewOnResume()
        {
            // A short pause before closing, used both when the page reappears and after a sync.
            await Task.Delay(125);
            await this.CloseView();
        }

        private bool CanSend()
        {
            if (string.IsNullOrWhiteSpace(this.Email)) return false;

            var emailAddressAttribute = new EmailAddressAttribute();

            // Every split address must pass EmailAddressAttribute, so one bad entry among several
            // disables sending.
            return !string.IsNullOrEmpty(this.Email) && this.SplitEmails.Select(email => email.Trim()).All(emailAddressAttribute.IsValid);
        }

        private async Task Send()
        {
            // When an immediate-actions-only report is chosen but there are no immediate actions,
            // only a dialog is shown; nothing is sent or synced.
            if (this.IsImmediateActionReportSelected && !this.navigationParameter.HasImmediateActions)
            {
                await this.PresentNoImmediateActionsDialog();
            }
            else
            {
                // A locked survey is sent straight away; otherwise the group goes through the sync
                // page first.
                if (navigationParameter.IsLockedSurvey.Value)
                {
                    await this.SendYardCheckReport();
                }              
                else
                {
                    await this.SendYardCheckReportWithSync();
                }
            }
        }

        private async Task SendYardCheckReportWithSync()
        {
            // On a failed sync the message is shown first; in both cases the page then closes
            // after the short delay.
            if (!await this.SyncInspectionGroup())
            {
                await this.PromptSyncFailed();
            }

            await this.CloseViewOnResume();
        }

        private async Task SendYardCheckReport()
        {
            // The busy indicator stays up while the request is built and sent, and is hidden
            // before the result is handled.
            this.dialogManager.ShowBusyIndicator(this.resourceLoader.GetString("GeneratingReport"), this.resourceLoader.GetString("PleaseWait"), true);

            var yardCheckReportRequest = await this.GenerateYardCheckReportParameter();
            this.isReportSendSuccessful = await this.reportGenerator.SendYardCheckReport(yardCheckReportRequest);

            this.dialogManager.HideBusyIndicator();

            if (this.isReportSendSuccessful)
            {
                await this.CloseView();
            }
            else
            {
                await this.dialogManager.ShowMessageAsync("ErrorSendingReport", "ReportSendFailed");
            }
        }

        private async Task PromptSyncFailed()
        {
            await this.dialogManager.ShowMessageAsync(
                this.resourceLoader.GetString("ImmediateActionSyncIncomplete"),
                this.resourceLoader.GetString("SyncIncomplete"));
        }

        private async Task<bool> SyncInspectionGroup()
        {
            // A negative group id takes the path that first records the id in the session.
            if (navigationParameter.UntrackedVehicleInspectionGroupId < 0)
            {
                return await this.SyncNewInspectionAndRetrieveUpdatedId();
            }

            return await this.SyncExistingUnlockedInspection();
        }

        private async Task<bool> SyncExistingUnlockedInspection()
        {
            var yardCheckReportRequest = await this.GenerateYardCheckReportParameter();
            // The request is handed to SyncPageViewModel, which returns whether the sync
            // succeeded.
            this.wasSyncSuccessful = await this.navigationService.Navigate<SyncPageViewModel, YardCheckReportRequest, bool>(yardCheckReportRequest);
            return this.wasSyncSuccessful.Value;
        }

        private async Task<bool> SyncNewInspectionAndRetrieveUpdatedId()
        {
            // Stores the current id under the session key before the request is built, so
            // GenerateYardCheckReportParameter reads it back. E.g. an id of -4 is stored and then
            // copied into the request, unless the key holds another value by then.
            await this.sessionService.Set("UNTRACKED_INSPECTION_GROUP_SYNC_UPDATED_ID", this.navigationParameter.UntrackedVehicleInspectionGroupId);
            var yardCheckReportRequest = await this.GenerateYardCheckReportParameter();
            this.wasSyncSuccessful = await this.navigationService.Navigate<SyncPageViewModel, YardCheckReportRequest, bool>(yardCheckReportRequest);
            return this.wasSyncSuccessful.Value;
        }

        private async Task<YardCheckReportRequest> GenerateYardCheckReportParameter()
        {
            // When the session key is present, its value overwrites the group id in the navigation
            // args, so this request and every later one use that value.
            if (this.sessionService.ContainsKey<int>("UNTRACKED_INSPECTION_GROUP_SYNC_UPDATED_ID"))
            {
                this.navigationParameter.UntrackedVehicleInspectionGroupId = await this.sessionService.Get<int>("UNTRACKED_INSPECTION_GROUP_SYNC_UPDATED_ID");
            }

            // Addresses are rejoined with commas whatever delimiter the user typed, and the ids
            // are sent as strings.
            return new YardCheckReportRequest()
            {
                LanguageCode = this.accountService.CurrentUser.LanguageCode,
                FleetId = this.navigationParameter.FleetId,
                DepotIdList = navigationParameter.DepotId.ToString(),
                UntrackedVehicleInspectionGroupId = navigationParameter.UntrackedVehicleInspectionGroupId.ToString(),
                RecipientEmail = string.Join(",", this.SplitEmails),
                IsFullReport = this.IsFullReportSelected
            };
        }

        /// <summary>
        /// Reads selectedItem, which Initialize always sets, so this relies on Initialize having
        /// run.
        /// </summary>
        private bool IsFullReportSelected => this.selectedItem.Id == FULL_REPORT_ID;

        /// <summary>
        /// Any selection other than Id 1 counts as the immediate actions report.
        /// </summary>
        private bool IsImmediateActionReportSelected => !this.IsFullReportSelected;

        private MvxObservableCollection<ISelectable> GetReportTypes()
        {
            return new MvxObservableCollection<ISelectable>
            {
                new Selectable { Id = 2, DisplayText = this.resourceLoader.GetString("ImmediateActionsOnly") },
                new Selectable { Id = FULL_REPORT_ID, DisplayText = this.resourceLoader.GetString("FullReport") }
            };
        }

        /// <summary>
        /// Goes through the SelectedItem setter so the IsSelected flags are updated as well.
        /// </summary>
        private void HandleReportItemSelected(ISelectable selectable)
        {
            this.SelectedItem = selectable;
        }

        /// <summary>
        /// Send awaits this dialog but ignores the result it returns.
        /// </summary>
        private async Task<DialogResult> PresentNoImmediateActionsDialog()
        {
            // The only button offered is a dismiss.
            var buttons = new Dictionary<DialogResponse, string>
            {
                { DialogResponse.Dismiss, this.resourceLoader.GetString("Dismiss") }
            };

            return await this.dialogManager
                .ShowMessageAsync(
                    this.resourceLoader.GetString("NoImmediateActionsMessage"),
                    this.resourceLoader.GetString("NoImmediateActionsTitle"),
                    DialogButton.Dismiss,
                    buttons);
        }
    }
}
