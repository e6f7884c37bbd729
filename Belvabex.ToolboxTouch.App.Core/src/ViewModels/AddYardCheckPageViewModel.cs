/*
 * Drives the page that starts a new yard check or edits an existing one for a depot, and hands the
 * resulting inspection group back to the page that navigated here. Prepare stores the depot, the
 * group to edit and the other yard checks passed in. Initialize then builds a new group if none
 * was given and loads the user's role. Only when the role's features allow sharing does it also
 * load the companies that can receive a share. The share command lets the user pick one of those
 * companies and writes its id into the group. Saving first looks for another yard check on the
 * same date and depot and may return that one instead; otherwise it stores the group and closes
 * with it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Belvabex.Common.App.Core.Utilities;
using Belvabex.Common.App.Core.Utilities.Dialogs;
using Belvabex.Common.App.Core.ViewModels.Selection;
using Belvabex.Common.App.Core.ViewModels.Selection.Models;
using Belvabex.ToolboxTouch.App.Core.Command.YardCheck;
using Belvabex.ToolboxTouch.App.Core.ViewModels.NavigationArgs;
using Belvabex.ToolboxTouch.Domain.Enums;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Model;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;


namespace Belvabex.ToolboxTouch.App.Core.ViewModels
{
    public class AddYardCheckPageViewModel : MvxViewModel<AddYardCheckArgs, UntrackedVehicleInspectionGroup>
    {
        /// <summary>
        /// Set only in Prepare; used as the depot of a group created in Initialize.
        /// </summary>
        protected int depotId;
        private const int PARTICIPANTS_MAX_LENGTH = 50;
        private readonly IResourceLoader resourceLoader;
        private readonly IMvxNavigationService navigationService;
        private readonly IUntrackedInspectionService untrackedInspectionService;
        private readonly IAccountService accountService;
        private readonly ICompanyService companyService;
        private readonly ISelectableObjectFactory selectableObjectFactory;

        private UntrackedVehicleInspectionGroup untrackedVehicleInspectionGroup;
        private Company selectedCompanyToShareSurveyWith;
        /// <summary>
        /// May be null, in which case CheckForExistingYardCheck finds no duplicate.
        /// </summary>
        private IEnumerable<UntrackedVehicleInspectionGroup> existingYardChecks;

        /// <summary>
        /// Filled only by LoadCompanies, which runs only when sharing is allowed; ShareSurvey reads
        /// it, so it relies on the share command staying disabled until then.
        /// </summary>
        protected IEnumerable<Company> allCompanies;

        /// <summary>
        /// Set to today's date when the view model is built, so it does not move forward if the
        /// page stays open past midnight.
        /// </summary>
        public DateTime MaximumYardCheckDate { get; set; } = DateTime.Today;
        private UserRole userRole;
        private bool isAbleToShareSurvey;

        public AddYardCheckPageViewModel(IMvxNavigationService navigationService, IResourceLoader resourceLoader,
           IUntrackedInspectionService untrackedInspectionService, IAccountService accountService, ICompanyService companyService,
           ISelectableObjectFactory selectableObjectFactory)
        {
            this.navigationService = navigationService;
            this.resourceLoader = resourceLoader;
            this.untrackedInspectionService = untrackedInspectionService;
            this.accountService = accountService;
            this.companyService = companyService;
            this.selectableObjectFactory = selectableObjectFactory;
            // Only the share command has a can-execute check, and that check is tied to
            // IsAbleToShareSurvey.
            CancelCommand = new YardCheckTrackedMvxAsyncCommand(CancelYardCheck);
            SaveCommand = new YardCheckTrackedMvxAsyncCommand(SaveYardCheck);
            ShareSurveyCommand = new YardCheckTrackedMvxAsyncCommand(ShareSurvey, () => IsAbleToShareSurvey);
        }

        public IMvxCommand CancelCommand { get; set; }
        public IMvxCommand SaveCommand { get; set; }
        public IMvxCommand ShareSurveyCommand { get; set; }

        #region properties
        /// <summary>
        /// Mirrors the share command's can-execute state for binding; the IsAbleToShareSurvey and
        /// UserRole setters raise its change so the view refreshes.
        /// </summary>
        public bool CanShareSurvey => ShareSurveyCommand.CanExecute();

        public string PageTitle => resourceLoader.GetString("YardCheck");
        public string CancelButtonText => resourceLoader.GetString("Cancel");
        public string DateLabelText => resourceLoader.GetString("Date");
        public string PressureLabelText => resourceLoader.GetString("AirPressure");
        public string TreadDepthLabelText => resourceLoader.GetString("TreadDepth");
        public string ParticipantsLabelText => resourceLoader.GetString("Participants");
        public string ShareSurveyLabelText => resourceLoader.GetString("ShareSurvey");
        public bool IsAbleToShareSurvey
        {
            get => isAbleToShareSurvey;
            set
            {
                SetProperty(ref isAbleToShareSurvey, value);
                ShareSurveyCommand.RaiseCanExecuteChanged();
                RaisePropertyChanged(() => CanShareSurvey);
            }
        }

        /// <summary>
        /// Shows Start for a group whose id is 0 and Save otherwise; with no group at all, ?.Id is
        /// null, null == 0 is false, and the text is Save.
        /// </summary>
        public string SaveButtonText => UntrackedVehicleInspectionGroup?.Id == 0 ? resourceLoader.GetString("Start") : resourceLoader.GetString("Save");

        /// <summary>
        /// Setting this also writes the company's id, or null when cleared, into the group's
        /// ShareWithCompanyId, so the group must already be set.
        /// </summary>
        public Company SelectedCompanyToShareSurveyWith
        {
            get => selectedCompanyToShareSurveyWith;
            set
            {
                SetProperty(ref selectedCompanyToShareSurveyWith, value);
                UntrackedVehicleInspectionGroup.ShareWithCompanyId = selectedCompanyToShareSurveyWith?.Id;
            }
        }

        public UserRole UserRole
        {
            get => userRole;
            set
            {
                SetProperty(ref userRole, value);
                ShareSurveyCommand.RaiseCanExecuteChanged();
                RaisePropertyChanged(() => CanShareSurvey);
            }
        }

        public UntrackedVehicleInspectionGroup UntrackedVehicleInspectionGroup
        {
            get => untrackedVehicleInspectionGroup;
            set
            {
                // The date and the save text derive from the group, so both are re-announced when
                // it is replaced.
                SetProperty(ref untrackedVehicleInspectionGroup, value);
                RaisePropertyChanged(() => YardCheckDate);
                RaisePropertyChanged(() => SaveButtonText);
            }
        }

        /// <summary>
        /// Reads and writes the group's own Date, so edits land directly in the object that Save
        /// stores and returns.
        /// </summary>
        public DateTime YardCheckDate
        {
            get => UntrackedVehicleInspectionGroup.Date;
            set
            {
                UntrackedVehicleInspectionGroup.Date = value;
                RaisePropertyChanged(() => YardCheckDate);
            }
        }

        /// <summary>
        /// Exposes the participant text limit of 50 for the view to bind to.
        /// </summary>
        public int ParticipantsMaxLength => PARTICIPANTS_MAX_LENGTH;
        #endregion properties
        /// <summary>
        /// Assigns the backing field rather than the property, so no change notifications fire
        /// here.
        /// </summary>
        public override void Prepare(AddYardCheckArgs parameter)
        {
            depotId = parameter.DepotId;
            untrackedVehicleInspectionGroup = parameter.UntrackedVehicleInspectionGroup;
            existingYardChecks = parameter.ExistingYardChecks;
        }

        public override async Task Initialize()
        {
            await base.Initialize();
            // A group passed in through Prepare is edited as it is; otherwise a new one is built
            // for today at the stored depot, with both checks needed and the current user as
            // creator company and participant.
            if (UntrackedVehicleInspectionGroup == null)
            {
                var untrackedVehicleInspectionGroupId = await untrackedInspectionService.GetNextNewInspectionGroupIdAsync();
                UntrackedVehicleInspectionGroup = new UntrackedVehicleInspectionGroup()
                {
                    Id = untrackedVehicleInspectionGroupId,
                    Date = DateTime.Today,
                    FleetDepotId = depotId,
                    PressureCheckNeeded = true,
                    PullPointCheckNeeded = true,
                    InspectionTypeId = (byte)InspectionType.YardCheck,
                    CreatedByCompanyId = accountService.CurrentUser.CompanyId,
                    Participant = accountService.CurrentUser.FullName
                };
            }
            // Role loading comes before the share setup; both read the current user's role id.
            await LoadUserRole();
            await SetShareSurvyeAndLoadCompanies();
        }
        private async Task LoadUserRole()
        {
            // A user without a role id gets the enum's default value instead of a lookup.
            UserRole = accountService.CurrentUser.RoleId != null ? await accountService.GetRoleEnumFromRoleId((Guid)accountService.CurrentUser.RoleId) : default(UserRole);
        }
        private async Task LoadCompanies()
        {
            var companies = await companyService.RetrieveAllCompanies();
            // Keeps only companies that are not dummies and that accept shared surveys.
            allCompanies = companies.Where(company => !company.IsDummy && company.IsShareSurvey);
            // Restores a share already stored on the group; if that company is not in the filtered
            // list, the setter receives null and clears ShareWithCompanyId.
            if (UntrackedVehicleInspectionGroup.ShareWithCompanyId != null)
            {
                SelectedCompanyToShareSurveyWith = allCompanies.FirstOrDefault(c => c.Id == (int)UntrackedVehicleInspectionGroup.ShareWithCompanyId);
            }
        }
        private async Task SetShareSurvyeAndLoadCompanies()
        {
            // As in LoadUserRole, a user with no role id has no features.
            var shareYardCheckFeatures = accountService.CurrentUser.RoleId != null ? await accountService.GetUserRoleFeatureByRoleIdAsync((Guid)accountService.CurrentUser.RoleId) : new List<UserRoleFeatures>();
            // The feature key is matched without regard to case. If the key is absent, sharing
            // is not allowed.
            IsAbleToShareSurvey = shareYardCheckFeatures.FirstOrDefault(a => a.Key.ToLower() == "FleetAudit.YardCheck.ShareWith".ToLower())?.IsAllowed == true;
            // Companies are fetched only when sharing is allowed, so allCompanies stays null
            // otherwise.
            if (IsAbleToShareSurvey)
                await LoadCompanies();

        }

        private async Task ShareSurvey()
        {
            // Offers the filtered companies sorted by name, preselecting the one the group is
            // already shared with, if any.
            var companies = allCompanies.OrderBy(c => c.Name)
               .Select(c => selectableObjectFactory.Build(c));

            var selectedCompany = companies.FirstOrDefault(s => s.Id == UntrackedVehicleInspectionGroup.ShareWithCompanyId);
            var searchModeCompanyCodeHint = resourceLoader.GetString("SearchForCompanyOrDealer");
            var args = BaseSelectionArgs.Create(companies, selectedCompany, resourceLoader.GetString("ShareSurvey"), null, searchModeCompanyCodeHint);
            var selectedCompanyToShareWith = await navigationService.Navigate<BaseSelectionViewModel, BaseSelectionArgs, BaseSelectionResult>(args);
            // Leaving the picker without Done (back, or no result at all) keeps the share as it is.
            // Otherwise maps the picked item back to its Company by id; an empty selection gives
            // null and clears the share.
            if (selectedCompanyToShareWith?.MadeSelection == true)
                SelectedCompanyToShareSurveyWith = allCompanies.FirstOrDefault(c => c.Id == (int?)selectedCompanyToShareWith.SelectedItem?.Id);
        }
        /// <summary>
        /// Closes with a null result, so the caller gets no group back and nothing is saved.
        /// </summary>
        private async Task CancelYardCheck()
        {
            await navigationService.Close(this, null);
        }

        private async Task SaveYardCheck()
        {
            // When a duplicate exists, the user picks what happens. Use Existing closes with that
            // group without saving this one, and Cancel leaves the page open unchanged. Create
            // Another, or any other response, carries on to save.
            var existingYardCheck = CheckForExistingYardCheck();
            if (existingYardCheck != null)
            {
                var buttons = new Dictionary<DialogResponse, string> {
                        {DialogResponse.CreateNew, resourceLoader.GetString("CreateAnother")},
                        {DialogResponse.AddToExisting, resourceLoader.GetString("UseExisting")},
                        {DialogResponse.Cancel, resourceLoader.GetString("Cancel")},
                    };

                var yardCheckExistsDialogResult = await UserDialogs.ShowMessageAsync(
                null, /* title */
                resourceLoader.GetString("YardCheckExists"),
                DialogButton.CreateNewAddExisting,
                buttons
                );

                if (yardCheckExistsDialogResult.Response == DialogResponse.AddToExisting)
                {
                    await navigationService.Close(this, existingYardCheck);
                    return;
                }

                if (yardCheckExistsDialogResult.Response == DialogResponse.Cancel)
                {
                    return;
                }
            }

            // A group with a positive id is flagged as updated before saving; with id 0, a
            // negative id or no group, the flag is left as it is.
            if (UntrackedVehicleInspectionGroup?.Id > 0)
            {
                UntrackedVehicleInspectionGroup.IsUpdated = true;
            }
            // Saving completes before the page closes, and the page closes with the same group
            // instance that was stored.
            await this.untrackedInspectionService.SaveUntrackedVehicleInspectionGroup(UntrackedVehicleInspectionGroup);
            await navigationService.Close(this, UntrackedVehicleInspectionGroup);

        }

        /// <summary>
        /// Example: editing group 7 dated today at depot 3, with existing groups 9 and 5 on that
        /// date and depot, returns 5, while group 7 itself is skipped.
        /// </summary>
        private UntrackedVehicleInspectionGroup CheckForExistingYardCheck()
        {
            // Orders by id so the lowest-id match on the same date and depot is returned. A new
            // group with id 0 never matches, and the check being saved never matches itself.
            return existingYardChecks?.OrderBy(yardCheck => yardCheck.Id).FirstOrDefault(yardCheck => UntrackedVehicleInspectionGroup.Id != 0 &&
                    yardCheck.Id != UntrackedVehicleInspectionGroup.Id &&
                    yardCheck.Date == YardCheckDate &&
                    yardCheck.FleetDepotId == UntrackedVehicleInspectionGroup.FleetDepotId);
        }
    }
}
