/*
 * Wraps one TrackedTireInspection as a bindable list row. Most display values are read straight
 * from the inspection or its tracked tire. Labels come from the resource loader, and the pressure
 * and distance units come from the user's pressure preference and the country. After construction,
 * a caller may pass telemetry through SetTirematicsData: the pressure is replaced only when that
 * data is newer than the last inspection, and the task list is rebuilt as task view models that
 * all share the task-resolved callback. ResetAllTaskStatuses and RemoveAllFixedTasks then act on
 * that list, and two commands navigate to the tire card or the inspection screen.
 */
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using Belvabex.ToolboxTouch.App.Core.Command;
using Belvabex.ToolboxTouch.App.Core.ViewModels.NavigationArgs;
using Belvabex.ToolboxTouch.Domain.Helpers;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services.Formatting;
using Belvabex.ToolboxTouch.Domain.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Belvabex.ToolboxTouch.App.Core.ViewModels.NavigationArgs.Tracker;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels.Tracker.Inspection
{
    public class TrackedTireInspectionItemViewModel : MvxNotifyPropertyChanged
    {
        /// <summary>
        /// Passed on, together with the mounting position code, when navigating to the inspection
        /// screen.
        /// </summary>
        private readonly int individualVehicleId;
        private readonly IMvxNavigationService navigationService;
        private readonly IResourceLoader resourceLoader;
        private readonly IPressureFormatService pressureFormatService;

        private readonly OdometerReading fitmentOdometer;
        private readonly Country country;
        private readonly Vehicle vehicle;
        /// <summary>
        /// Handed unchanged to every TirematicsTaskDetailViewModel that SetTirematicsTasks creates.
        /// </summary>
        private readonly Action OnTaskResolvedAction;

        /// <summary>
        /// Stays null until telemetry supplies a pressure; while null, PressureValue falls back to
        /// the inspection's own value.
        /// </summary>
        private double? pressureValue;
        private bool isTirematicsIconVisible;
        private List<TirematicsTaskDetailViewModel> taskDetails;
        private string statusColor;

        public IMvxAsyncCommand GoToTireDetails { get; private set; }
        public IMvxAsyncCommand IndividualMountingPositionInspectionCommand { get; private set; }

        public TrackedTireInspectionItemViewModel(int individualVehicleId, IMvxNavigationService navigationService, IResourceLoader resourceLoader, IPressureFormatService pressureFormatService,
            TrackedTireInspection trackedTireInspection, string mountingPositionTirematicsCode, int? mountingPositionOrder, OdometerReading fitmentOdometer, Country country,
            Vehicle vehicle, Action taskResolvedAction)
        {
            this.individualVehicleId = individualVehicleId;
            this.navigationService = navigationService;
            this.resourceLoader = resourceLoader;
            this.pressureFormatService = pressureFormatService;

            this.TrackedTireInspection = trackedTireInspection;
            this.MountingPositionTirematicsCode = mountingPositionTirematicsCode;
            this.MountingPositionOrder = mountingPositionOrder;
            this.fitmentOdometer = fitmentOdometer;
            this.country = country;
            this.vehicle = vehicle;
            this.OnTaskResolvedAction = taskResolvedAction;

            this.GoToTireDetails = new TrackerTrackedMvxAsyncCommand(NavigateToTireDetails);

            this.IndividualMountingPositionInspectionCommand = new TrackerTrackedMvxAsyncCommand(NavigateToInspectionDetail);
        }

        public TrackedTireInspection TrackedTireInspection { get; private set; }
        /// <summary>
        /// Can be null, which is why most members below use ?. on it; IsExtraTireDetailsVisible
        /// reports whether it exists.
        /// </summary>
        private TrackedTire TrackedTire => TrackedTireInspection.TrackedTire;

        public string MountingPositionTirematicsCode { get; private set; }
        public int? MountingPositionOrder { get; private set; }

        public string MountingPositionDescription => TrackedTireInspection.MountingPositionDescription;
        public string MountingPositionCode => TrackedTireInspection.MountingPositionCode;
        /// <summary>
        /// Comparing with == true sends a null tire to the casing description; only a tire known to
        /// be unknown shows the localized "Unknown".
        /// </summary>
        public string TireCasingDescription => TrackedTireInspection.TrackedTire?.IsUnknownTire == true 
            ? resourceLoader.GetString("Unknown") 
            : TrackedTireInspection.TireCasingDescription; 
        public string TireNumber => TrackedTireInspection.TireNumber;
        public double? MinRTD => TrackedTireInspection.MinRTD;

        public string LowestTreadDepthLabel => resourceLoader.GetString("LowestDepth");
        /// <summary>
        /// The resource key follows the user's chosen pressure unit, so the label changes with that
        /// preference.
        /// </summary>
        public string PressureLabel => resourceLoader.GetString(pressureFormatService.GetPressureUnitByUserPreference().GetResourceCode());
        public string IssuesLabel => resourceLoader.GetString("Issues");
        public string InspectedLabel => resourceLoader.GetString("Inspected");
        public string TotalHoursLabel => resourceLoader.GetString("TotalHours");
        public string TotalMilesLabel => resourceLoader.GetString("TotalMileage");
        public string SecondaryIdLabel => resourceLoader.GetString("SecondaryId");
        public string FitmentDateLabel => resourceLoader.GetString("FitmentDate");
        public string DistanceUnitOfMeasure => resourceLoader.GetString(country.UOMMileageEnum.GetResourceCode());
        public string HoursUnitOfMeasure => resourceLoader.GetString("HourAbbreviation");
        public string TasksLabel => resourceLoader.GetString("Tasks");
        
        public string EditTireIcon => "\uF303";
        public string GoToTireDetailIcon => "\uF35D";

        /// <summary>
        /// The last inspection pressure is used only when a last inspection reading id exists;
        /// otherwise the fitment pressure is shown.
        /// </summary>
        private double? InspectionPressureValue => TrackedTireInspection.LastInspectionOdometerReadingId != null
            ? TrackedTireInspection.LastInspectionPressure
            : TrackedTireInspection.FitmentPressure;

        public double? PressureValue
        {
            // Worked case: with no override and a last inspection reading whose pressure is 100,
            // this returns 100; after telemetry sets 105, it returns 105.
            get => pressureValue ?? InspectionPressureValue;
            private set => SetProperty(ref pressureValue, value);
        }

        public bool IsTirematicsIconVisible
        {
            get => isTirematicsIconVisible;
            private set => SetProperty(ref isTirematicsIconVisible, value);
        }

        public bool IsVehicleTrackByHours => vehicle.TrackByHours.GetValueOrDefault();
        public bool IsVehicleTrackByMiles => vehicle.TrackByMileage.GetValueOrDefault();
        public string SecondaryIdValue => TrackedTire.SecondaryId;
        public string FitmentDateValue => fitmentOdometer.DateTime.ToShortDateString();
        /// <summary>
        /// A missing tire or missing mileage yields 0 rather than null, and the hours value below
        /// works the same way.
        /// </summary>
        public double? TotalMilesValue => TrackedTire?.ActualMileage ?? 0;
        public double? TotalHoursValue => TrackedTire?.ActualHours ?? 0;
        public bool IsTireEditable => TrackedTireInspection.IsTireEditable;
        /// <summary>
        /// For a null tire, IsUnknownTire == false is false, so the link is hidden as well as when
        /// the display number is empty.
        /// </summary>
        public bool IsDetailLinkVisible => !string.IsNullOrEmpty(TrackedTire?.DisplayTireNumber) && TrackedTire?.IsUnknownTire == false;
        public bool IsExtraTireDetailsVisible => TrackedTire != null;

        public bool IsSpareTire => TrackedTireInspection.IsSpareTire;
        public bool HasDisplayableCondition => TrackedTireInspection.HasDisplayableCondition;
        public string LatestDamageName => TrackedTireInspection.LatestDamageName;
        public DateTime? LastInspectionDate => TrackedTireInspection.LastInspectionDate;

        /// <summary>
        /// HasTasks is computed from this list, so the setter raises its change notice alongside
        /// the list's own.
        /// </summary>
        public List<TirematicsTaskDetailViewModel> TaskDetails
        {
            get => taskDetails;
            private set
            {
                SetProperty(ref taskDetails, value);
                RaisePropertyChanged(nameof(HasTasks));
            }
        }

        /// <summary>
        /// A null list counts as having no tasks.
        /// </summary>
        public bool HasTasks => TaskDetails?.Any() ?? false;

        public string StatusColor
        {
            get => statusColor;
            set => SetProperty(ref statusColor, value);
        }

        private async Task NavigateToTireDetails()
        {
            await navigationService.Navigate<TrackerTireCardViewModel, TrackerTireCardNavigationParameter>(new TrackerTireCardNavigationParameter(TrackedTire.Id));
        }

        private async Task NavigateToInspectionDetail()
        {
            // A spare tire always navigates; any other position needs a tracked tire and an
            // updated inspection, otherwise the command does nothing.
            if (!IsSpareTire && (TrackedTire == null || !TrackedTireInspection.IsUpdated))
                return;

            await navigationService.Navigate<TrackerInspectionViewModel, TrackerInspectionNavigationArgs>(
                new TrackerInspectionNavigationArgs(individualVehicleId, MountingPositionCode));
        }

        /// <summary>
        /// Pressure is applied before tasks; each step reads the same detail object independently.
        /// </summary>
        public void SetTirematicsData(PositionTaskDetail positionTaskDetail)
        {
            SetTirematicsPressure(positionTaskDetail);
            SetTirematicsTasks(positionTaskDetail);
        }

        private void SetTirematicsPressure(PositionTaskDetail positionTaskDetail)
        {
            // Without a telemetry pressure nothing changes, including the icon visibility.
            if (!positionTaskDetail.PressureValue.HasValue)
                return;

            // Missing dates become default DateTime, so any communicated or inspected time beats
            // an absent last inspection date, while two missing dates compare equal and do not
            // override.
            if (positionTaskDetail.LastCommunicatedAt.GetValueOrDefault() > LastInspectionDate.GetValueOrDefault() ||
                positionTaskDetail.LastInspectedAt.GetValueOrDefault() > LastInspectionDate.GetValueOrDefault())
            {
                PressureValue = positionTaskDetail.PressureValue;
                IsTirematicsIconVisible = true;
                // Writes into the inspection object passed to the constructor, so
                // InspectionPressureValue and any other holder of that object see the telemetry
                // pressure too.
                TrackedTireInspection.LastInspectionPressure = positionTaskDetail.PressureValue;
            }
        }

        private void SetTirematicsTasks(PositionTaskDetail positionTaskDetail)
        {
            // Replaces the whole list through the setter, which raises notices for both
            // TaskDetails and HasTasks.
            TaskDetails = positionTaskDetail.TaskDetails.Select(taskDetail =>
                    new TirematicsTaskDetailViewModel(resourceLoader, taskDetail, OnTaskResolvedAction)).ToList();
        }

        public void ResetAllTaskStatuses()
        {
            if (TaskDetails != null)
            {
                foreach (var td in TaskDetails)
                {
                    td.ResetTaskStatus();
                }
            }
        }

        public void RemoveAllFixedTasks()
        {
            if (TaskDetails != null)
            {
                // RemoveAll changes the list in place, so the reference stays the same and
                // SetProperty would not fire; notices are raised by hand, and only when something
                // was removed.
                if (TaskDetails.RemoveAll(td => td.IsFixed) > 0)
                {
                    RaisePropertyChanged(nameof(TaskDetails));
                    RaisePropertyChanged(nameof(HasTasks));
                }
            }
        }
    }
}
