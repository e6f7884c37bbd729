using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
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
    /// Picks the tyre to put on one mounting position during a rotation: a tyre on another
    /// position, or one from the unassigned list. The entry picked is handed back; going back
    /// hands back null.
    /// </summary>
    public class TrackerTireRotationSelectionViewModel : BaseViewModel, IMvxViewModel<TrackerTireRotationSelectionNavigationArgs, TrackerTireRotationModel>
    {
        private readonly IMvxNavigationService navigationService;
        private TrackerTireRotationModel selectedPosition;

        public TrackerTireRotationSelectionViewModel(IMvxNavigationService navigationService, IResourceLoader resourceLoader)
        {
            this.navigationService = navigationService;
            ResourceLoader = resourceLoader;

            GoBackCommand = new TrackerTrackedMvxAsyncCommand(() => navigationService.Close(this, null));
            MountingPositionSelectionCommand = new TrackerTrackedMvxAsyncCommand<TrackerTireRotationModel>(DoSelect);
        }

        public new IMvxAsyncCommand GoBackCommand { get; private set; }
        public IMvxAsyncCommand<TrackerTireRotationModel> MountingPositionSelectionCommand { get; private set; }

        public string TitleText => selectedPosition?.MountingPositionDescription;
        public string MountingPositionHeaderText => ResourceLoader.GetString("MountingPositions");
        public string UnassignedHeaderText => ResourceLoader.GetString("Unassigned");

        /// <summary>
        /// The other positions that hold a tyre.
        /// </summary>
        public MvxObservableCollection<TrackerTireRotationModel> MountingPositions { get; } = new MvxObservableCollection<TrackerTireRotationModel>();

        /// <summary>
        /// The tyres off the vehicle: entries that keep a tyre but are not mounted.
        /// </summary>
        public MvxObservableCollection<TrackerTireRotationModel> DemountedTires { get; } = new MvxObservableCollection<TrackerTireRotationModel>();

        public bool IsDemountTableVisible => DemountedTires.Any();

        public void Prepare(TrackerTireRotationSelectionNavigationArgs parameter)
        {
            selectedPosition = parameter.SelectedPosition;
            var models = parameter.RotationModels ?? new List<TrackerTireRotationModel>();

            MountingPositions.AddRange(models.Where(model => model != selectedPosition && model.IsTireMounted));
            DemountedTires.AddRange(models.Where(model => !model.IsTireMounted && model.End != null));
        }

        private async Task DoSelect(TrackerTireRotationModel model)
        {
            if (model == null)
            {
                return;
            }

            await navigationService.Close(this, model);
        }
    }
}
