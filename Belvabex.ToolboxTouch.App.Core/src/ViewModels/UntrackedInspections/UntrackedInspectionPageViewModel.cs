/*
 * Drives the first page of an untracked inspection, where the user picks a date, a hot or cold
 * temperature and a comment for one vehicle. Initialize branches on the arguments: a vehicle id
 * starts a new inspection with an id from the service, and an inspection id reopens an existing
 * one, taken from the arguments or loaded. Each change of date runs a duplicate check in the
 * background and then revalidates the date. MoveNext repeats that check, validates, writes the
 * edits into the inspection and moves to the details page while closing this one. Back asks for
 * confirmation only when CanGoBack holds.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Belvabex.Common.App.Core.Utilities;
using Belvabex.Common.App.Core.Utilities.Dialogs;
using Belvabex.Common.App.Core.ViewModels;
using Belvabex.ToolboxTouch.App.Core.ViewModels.NavigationArgs.UntrackedInspection;
using Belvabex.ToolboxTouch.Domain.Helpers;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Model;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels.UntrackedInspections
{
    public class UntrackedInspectionPageViewModel : BaseViewModel,
        IMvxViewModel<UntrackedInspectionArgs>
    {
        public event EventHandler OnLoaded;

        private readonly IVehicleService vehicleService;
        private readonly IUntrackedInspectionService untrackedInspectionService;
        private readonly IAnalyticsService analyticsService;
        private readonly IMvxNavigationService navigationService;
        private Vehicle selectedVehicle;
        private bool isNewUntrackedInspection;
        private UntrackedInspection untrackedInspection;
        private UntrackedInspectionArgs navigationArgs;
        private bool isDuplicate;
        private DateTime? inspectionDateTime;
        private string comment;
        private TireTemperature inspectionTemperature;

        public bool IsDuplicate
        {
            get => isDuplicate;
            private set => SetProperty(ref isDuplicate, value);
        }

        /// <summary>
        /// Upper limit for the date picker; it is today's date at midnight, and it is also the
        /// default date of a new inspection.
        /// </summary>
        public DateTime MaximumInspectionDateTime => DateTime.Today;

        public DateTime? InspectionDateTime
        {
            get => inspectionDateTime;
            set
            {
                // SetProperty returns false when the value is unchanged, so the duplicate check
                // only runs on a real change.
                var setInspectionDateTime = SetProperty(ref inspectionDateTime, value);
                if (setInspectionDateTime)
                {
                    // The check runs on the thread pool and is not awaited, so the setter returns
                    // before IsDuplicate is updated. The date is revalidated afterwards because
                    // the duplicate rule reads IsDuplicate.
                    Task.Run(async () =>
                    {
                        IsDuplicate = await CheckDuplicateInspection();
                        ValidateProperty(nameof(InspectionDateTime));
                    });
                }
            }
        }

        public bool IsTemperatureHot => InspectionTemperature == TireTemperature.Hot;
        public bool IsTemperatureCool => InspectionTemperature == TireTemperature.Cool;

        public string Comment
        {
            get => comment;
            set => SetProperty(ref comment, value);
        }

        public TireTemperature InspectionTemperature
        {
            get => inspectionTemperature;
            set
            {
                // Both derived flags are raised on every set, even when the value is unchanged.
                inspectionTemperature = value;
                RaisePropertyChanged(() => IsTemperatureHot);
                RaisePropertyChanged(() => IsTemperatureCool);
            }
        }

        public IMvxAsyncCommand MoveNextCommand { get; private set; }
        public IMvxCommand ToggleTemperatureCommand { get; private set; }

        public string TemperatureText => ResourceLoader.GetString("Temperature");
        public string ColdText => ResourceLoader.GetString("Cold");
        public string HotText => ResourceLoader.GetString("Hot");
        public string TiresText => ResourceLoader.GetString("TiresTextBlock") + " >";
        public string DateText => ResourceLoader.GetString("Date");
        public string CommentText => ResourceLoader.GetString("Comment");
        public string CloseIcon => "\uF00D";
        /// <summary>
        /// A lifted comparison: it is false when no inspection is loaded, and true only for a
        /// negative Id.
        /// </summary>
        private bool CanGoBack => untrackedInspection?.Id < 0;

        public UntrackedInspectionPageViewModel(IResourceLoader resourceLoader, IVehicleService vehicleService,
            IUntrackedInspectionService untrackedInspectionService, IAnalyticsService analyticsService,
            IMvxNavigationService navigationService)
        {
            ResourceLoader = resourceLoader;
            this.vehicleService = vehicleService;
            this.untrackedInspectionService = untrackedInspectionService;
            this.analyticsService = analyticsService;
            this.navigationService = navigationService;

            // DoGoBack is async void, so the command returns before the discard dialog is
            // answered.
            GoBackCommand = new MvxCommand(DoGoBack);
            MoveNextCommand = new MvxAsyncCommand(HandleTiresCommand);
            ToggleTemperatureCommand = new MvxCommand(HandleToggleTireTemperature);
        }

        public void Prepare(UntrackedInspectionArgs parameter)
        {
            navigationArgs = parameter;
        }

        public override async Task Initialize()
        {
            await base.Initialize();

            // The rules must exist before the initializers below assign InspectionDateTime,
            // because that setter triggers ValidateProperty.
            ConfigureValidationRules();

            // A vehicle id wins over an inspection id; if neither is set, nothing is loaded and
            // Title ends up null.
            if (navigationArgs.VehicleId != null)
            {
                await InitializeForNewUntrackedInspection(navigationArgs.VehicleId.Value);
            }
            else if (navigationArgs.InspectionId != null)
            {
                // For an existing id, the arguments decide whether it is still treated as new,
                // which changes how duplicates are judged.
                isNewUntrackedInspection = navigationArgs.IsNewInspection;
                await InitializeForExisitngUntrackedInspection(navigationArgs.InspectionId.Value);
            }

            Title = selectedVehicle?.Number;

            // Raised with a null sender once the vehicle, inspection and fields are all set.
            OnLoaded?.Invoke(null, EventArgs.Empty);
        }

        private async Task InitializeForNewUntrackedInspection(int vehicleId)
        {
            isNewUntrackedInspection = true;

            selectedVehicle = await vehicleService.GetVehicleAsync(vehicleId);

            // The id comes from the service, and CanGoBack later depends on it being negative.
            var inspectionId = await untrackedInspectionService.GetNextNewInspectionIdAsync();
            untrackedInspection = new UntrackedInspection(inspectionId);

            var hasTodayInspection = await untrackedInspectionService.HasTodayInspection(selectedVehicle.Id);

            // If the vehicle already has an inspection today, the date is not defaulted to today.
            // The user must then choose one, because the required rule applies.
            if (!hasTodayInspection)
            {
                untrackedInspection.InspectionDateTime = MaximumInspectionDateTime;
            }

            untrackedInspection.IndividualVehicleId = selectedVehicle.Id;

            // Assigning the property rather than the field starts the duplicate check through the
            // setter.
            InspectionDateTime = untrackedInspection.InspectionDateTime;
            // The inspection stores temperature as a bool, where true means hot.
            InspectionTemperature =
                untrackedInspection.Temperature ? TireTemperature.Hot : TireTemperature.Cool;
            Comment = untrackedInspection.Comment;
        }

        private async Task InitializeForExisitngUntrackedInspection(int inspectionId)
        {
            // An inspection handed over in the arguments is used as is, so edits made on other
            // pages are kept; only otherwise is it fetched by id.
            if (navigationArgs.UntrackedInspection != null)
            {
                untrackedInspection = navigationArgs.UntrackedInspection;
            }
            else
            {
                untrackedInspection = await untrackedInspectionService.GetInspectionAsync(inspectionId);
            }

            selectedVehicle = await vehicleService.GetVehicleAsync(untrackedInspection.IndividualVehicleId);
            InspectionTemperature =
                untrackedInspection.Temperature ? TireTemperature.Hot : TireTemperature.Cool;
            Comment = untrackedInspection.Comment;

            // The time of day is dropped. When the stored date is null the property stays unset,
            // and the required rule reports it.
            if (untrackedInspection.InspectionDateTime != null)
                InspectionDateTime = new DateTime(untrackedInspection.InspectionDateTime.Value.Year,
                    untrackedInspection.InspectionDateTime.Value.Month,
                    untrackedInspection.InspectionDateTime.Value.Day);
        }

        private void ConfigureValidationRules()
        {
            try
            {
                var requiredErrorMessage = ResourceLoader.GetString("Message_FS_Required");
                var duplicateDateErrorMessage = ResourceLoader.GetString("DuplicateDateTextBlock");
                Validator.AddRequiredRule(() => InspectionDateTime, requiredErrorMessage);
                Validator.AddValidationRule(() => InspectionDateTime, ValidateDuplicateInspection,
                    duplicateDateErrorMessage);
            }
            catch (Exception e)
            {
                // Setup errors are tracked and then rethrown, so Initialize fails instead of
                // running without rules.
                analyticsService.TrackError(e);
                throw;
            }
        }

        /// <summary>
        /// New inspections fail whenever IsDuplicate is set. Existing ones fail only when a
        /// duplicate is reported and the chosen date differs from the stored one. Example: stored
        /// on day D, keeping D passes even if the service reports a duplicate, while moving to a
        /// day that is reported as taken fails.
        /// </summary>
        private bool ValidateDuplicateInspection()
        {
            var isValid = true;

            if (isNewUntrackedInspection)
            {
                isValid = !IsDuplicate;
            }
            else if (IsDuplicate && InspectionDateTime != null)
            {
                if (untrackedInspection.InspectionDateTime != null)
                {
                    if (InspectionDateTime.Value.Date != untrackedInspection.InspectionDateTime.Value.Date)
                        isValid = false;
                }
            }

            return isValid;
        }

        /// <summary>
        /// Returns false without calling the service when the vehicle or the date is missing.
        /// </summary>
        private async Task<bool> CheckDuplicateInspection()
        {
            var inspection = false;
            if (selectedVehicle != null)
            {
                if (InspectionDateTime != null)
                {
                    inspection = await untrackedInspectionService.IsDuplicateInspection(selectedVehicle.Id,
                        Convert.ToDateTime(InspectionDateTime));
                }
            }

            return inspection;
        }

        private async Task HandleTiresCommand()
        {
            // The check is awaited again here instead of relying on the setter's background
            // result, so validation sees the current value.
            IsDuplicate = await CheckDuplicateInspection();

            ValidateAllProperties();

            // The extra IsDuplicate test blocks new inspections even when HasErrors does not
            // reflect the duplicate rule.
            if (HasErrors || (isNewUntrackedInspection && IsDuplicate))
            {
                return;
            }

            // The page values are written into the same inspection object that goes into the
            // arguments, so the details page receives them.
            untrackedInspection.Temperature = IsTemperatureHot;
            untrackedInspection.Comment = Comment;
            untrackedInspection.InspectionDateTime = InspectionDateTime;

            // The current detail from this page's arguments is passed through so the details page
            // can restore it.
            var navArgs = new UntrackedInspectionDetailsArgs(untrackedInspection,
                isNewUntrackedInspection, navigationArgs.CurrentUntrackedInspectionDetail);

            await NavigateToInspectionDetailsPage(navArgs);
        }

        private void HandleToggleTireTemperature()
        {
            InspectionTemperature = InspectionTemperature == TireTemperature.Cool
                ? TireTemperature.Hot
                : TireTemperature.Cool;
        }

        private async Task NavigateToInspectionDetailsPage(
            UntrackedInspectionDetailsArgs navArgs)
        {
            // The order differs by platform: Android opens the details page before closing this
            // one, while other platforms close first.
            if (ApplicationHelper.SelectedPlatform == ApplicationHelper.ApplicationPlatform.Android)
            {
                await navigationService.Navigate<UntrackedInspectionDetailsViewModel,
                    UntrackedInspectionDetailsArgs>(navArgs);

                await navigationService.Close(this);
            }
            else
            {
                await navigationService.Close(this);

                await navigationService.Navigate<UntrackedInspectionDetailsViewModel,
                    UntrackedInspectionDetailsArgs>(navArgs);
            }
        }

        private async void DoGoBack()
        {
            // Only inspections for which CanGoBack holds ask before leaving; any other inspection
            // closes at once.
            var discardInspection = CanGoBack;

            if (discardInspection)
            {
                // Cancel is the "KeepEditing" button, so discardInspection here really means
                // stay on the page; choosing Discard closes it.
                discardInspection = await ShowInspectionNotSaveDialog() == DialogResponse.Cancel;
            }

            if (discardInspection)
            {
                return;
            }

            await navigationService.Close(this);
        }

        private async Task<DialogResponse> ShowInspectionNotSaveDialog()
        {
            // Cancel is labelled KeepEditing and Discard is labelled Discard; the chosen response
            // is returned unchanged.
            var buttonDefinitions = new Dictionary<DialogResponse, string>
            {
                {DialogResponse.Cancel, ResourceLoader.GetString("KeepEditing")},
                {DialogResponse.Discard, ResourceLoader.GetString("Discard")}
            };

            var response = await UserDialogs.ShowMessageAsync(
                ResourceLoader.GetString("WarningInspectionNotSave"),
                string.Empty,
                DialogButton.DiscardCancel,
                buttonDefinitions);

            return response.Response;
        }
    }
}
