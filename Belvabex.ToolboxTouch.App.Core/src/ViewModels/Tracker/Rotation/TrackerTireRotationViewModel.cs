using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Belvabex.Common.App.Core.Dialogs;
using Belvabex.Common.App.Core.Utilities;
using Belvabex.Common.App.Core.ViewModels;
using Belvabex.ToolboxTouch.App.Core.Command;
using Belvabex.ToolboxTouch.App.Core.ViewModels.NavigationArgs.Tracker;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Model;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels
{
    /// <summary>
    /// Rotates the tracked tyres of one vehicle. Each mounting position starts with the tyre its
    /// inspection holds. Picking a position opens the selection screen, and the tyre picked there
    /// (from another position, or from the unassigned list) moves to that position; the tyre it
    /// replaces goes to the unassigned list. Save records an odometer reading and hands the
    /// changed positions to the tire move service, which closes the old inspections and mounts the
    /// tyres in their new positions.
    /// </summary>
    public class TrackerTireRotationViewModel : BaseViewModel, IMvxViewModel<TrackerTireRotationNavigationArgs>
    {
        private readonly IMvxNavigationService navigationService;
        private readonly ITireMoveService tireMoveService;
        private readonly IDialogManager dialogManager;
        private readonly IAnalyticsService analyticsService;

        private int individualVehicleId;
        private List<TrackedTireInspection> inspections = new List<TrackedTireInspection>();

        public TrackerTireRotationViewModel(IMvxNavigationService navigationService,
            ITireMoveService tireMoveService,
            IDialogManager dialogManager,
            IAnalyticsService analyticsService,
            IResourceLoader resourceLoader)
        {
            this.navigationService = navigationService;
            this.tireMoveService = tireMoveService;
            this.dialogManager = dialogManager;
            this.analyticsService = analyticsService;
            ResourceLoader = resourceLoader;

            GoBackCommand = new TrackerTrackedMvxAsyncCommand(DoGoBack);
            SaveCommand = new TrackerTrackedMvxAsyncCommand(DoSave);
            MountingPositionSelectionCommand = new TrackerTrackedMvxAsyncCommand<TrackerTireRotationModel>(DoSelectMountingPosition);

            DemountedTires.CollectionChanged += (s, e) => RaisePropertyChanged(nameof(IsDemountTableVisible));
        }

        public new IMvxAsyncCommand GoBackCommand { get; private set; }
        public IMvxAsyncCommand SaveCommand { get; private set; }
        public IMvxAsyncCommand<TrackerTireRotationModel> MountingPositionSelectionCommand { get; private set; }

        public string TitleText => ResourceLoader.GetString("RotateTires");
        public string MountingPositionHeaderText => ResourceLoader.GetString("MountingPositions");
        public string UnassignedHeaderText => ResourceLoader.GetString("Unassigned");
        public string RotateTireUnassignedInstructions => ResourceLoader.GetString("RotateTireUnassignedInstructions");

        /// <summary>
        /// One entry per mounting position; its End is the tyre there now.
        /// </summary>
        public MvxObservableCollection<TrackerTireRotationModel> MountingPositions { get; } = new MvxObservableCollection<TrackerTireRotationModel>();

        /// <summary>
        /// Tyres taken off a position and not yet put on another; each entry's End is the tyre
        /// and its last-position text the position it came from.
        /// </summary>
        public MvxObservableCollection<TrackerTireRotationModel> DemountedTires { get; } = new MvxObservableCollection<TrackerTireRotationModel>();

        public bool IsDemountTableVisible => DemountedTires.Any();

        private bool HasChanges => MountingPositions.Any(position => position.IsUpdated) || DemountedTires.Any();

        public void Prepare(TrackerTireRotationNavigationArgs parameter)
        {
            individualVehicleId = parameter.IndividualVehicleId;
            inspections = parameter.Inspections ?? new List<TrackedTireInspection>();
        }

        public override async Task Initialize()
        {
            await base.Initialize();

            MountingPositions.AddRange(inspections
                .Where(inspection => !string.IsNullOrEmpty(inspection.MountingPositionCode))
                .Select(inspection => new TrackerTireRotationModel(ResourceLoader, inspection)));
        }

        private async Task DoSelectMountingPosition(TrackerTireRotationModel targetPosition)
        {
            if (targetPosition == null || !MountingPositions.Contains(targetPosition))
            {
                return;
            }

            var candidates = MountingPositions.Concat(DemountedTires).ToList();
            var source = await navigationService.Navigate<TrackerTireRotationSelectionViewModel, TrackerTireRotationSelectionNavigationArgs, TrackerTireRotationModel>(
                new TrackerTireRotationSelectionNavigationArgs(candidates, targetPosition));

            if (source == null || source == targetPosition || source.End == null)
            {
                return;
            }

            MoveTire(source, targetPosition);
        }

        /// <summary>
        /// The tyre at the target (if any) goes to the unassigned list; the source position is left
        /// empty, or the source entry leaves the unassigned list.
        /// </summary>
        private void MoveTire(TrackerTireRotationModel source, TrackerTireRotationModel targetPosition)
        {
            var movingTire = source.End;
            var fromPosition = DemountedTires.Contains(source) ? source.EndTireLastMountingPositionDescription : source.MountingPositionDescription;

            if (targetPosition.IsTireMounted && targetPosition.End != null)
            {
                Demount(targetPosition.End, targetPosition.MountingPositionDescription);
            }

            if (DemountedTires.Contains(source))
            {
                DemountedTires.Remove(source);
            }
            else
            {
                source.AssignTire(null, source.MountingPositionDescription);
            }

            targetPosition.AssignTire(movingTire, fromPosition);
        }

        private void Demount(TrackedTire tire, string fromPosition)
        {
            // The entry is built from the tyre's own starting inspection, so it carries the tyre
            // and where it was last.
            var originalInspection = inspections.FirstOrDefault(inspection => inspection.TrackedTireId == tire.Id)
                                     ?? new TrackedTireInspection { TrackedTireId = tire.Id, TrackedTire = tire };
            var entry = new TrackerTireRotationModel(ResourceLoader, originalInspection);
            entry.AssignTire(tire, fromPosition);
            // Marks the entry as off the vehicle; it keeps the tyre for display.
            entry.ClearTire();
            DemountedTires.Add(entry);
        }

        private async Task DoSave()
        {
            if (!MountingPositions.Any(position => position.IsUpdated))
            {
                await navigationService.Close(this);
                return;
            }

            if (DemountedTires.Any())
            {
                await dialogManager.ShowMessageAsync(RotateTireUnassignedInstructions, UnassignedHeaderText);
                return;
            }

            // The rotation is recorded against an odometer reading taken now.
            var odometerReading = await navigationService.Navigate<OdometerCreationViewModel, OdometerNavigationArgs, OdometerReading>(OdometerNavigationArgs.ForCreate(individualVehicleId));
            if (odometerReading == null)
            {
                return;
            }

            try
            {
                IsLoading = true;
                await tireMoveService.RotateTires(odometerReading, MountingPositions.ToList());
                IsLoading = false;
                await navigationService.Close(this);
            }
            catch (Exception exception)
            {
                IsLoading = false;
                analyticsService.TrackError(exception);
                await dialogManager.ShowMessageAsync(ResourceLoader.GetString("ErrorSavingData"), string.Empty);
            }
        }

        private async Task DoGoBack()
        {
            if (HasChanges && (await new ShowDiscardKeepEditingDialog(dialogManager, ResourceLoader).ExecuteAsync()).Response != DialogResponse.Discard)
            {
                return;
            }

            await navigationService.Close(this);
        }
    }
}
