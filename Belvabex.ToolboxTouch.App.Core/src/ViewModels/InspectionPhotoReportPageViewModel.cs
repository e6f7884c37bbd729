/*
 * Loads one untracked inspection for a photo report page and exposes its photographed details as
 * bindable properties. MvvmCross passes the arguments to Prepare, which stores them, and the
 * parameterless Initialize then starts the async overload. That overload fetches the inspection,
 * keeps only details that have an image path, and fills each detail with a damage name, a comment
 * flag, a mounting position description and a combined tire product name, looked up through the
 * fleet, vehicle and master services. SelectedIndexValue keeps Title and RemovalCause in step with
 * the chosen detail. GoBackCommand clears session keys before closing the page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Belvabex.Common.App.Core;
using Belvabex.Common.App.Core.Utilities.Dialogs;
using Belvabex.Common.App.Core.ViewModels;
using Belvabex.ToolboxTouch.App.Core.ViewModels.NavigationArgs;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Model;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels
{
    /// <summary>
    /// Implementing IMvxViewModel of InspectionPhotoArgs makes MvvmCross call Prepare with the
    /// navigation argument before Initialize runs.
    /// </summary>
    public class InspectionPhotoReportPageViewModel : BaseViewModel, IMvxViewModel<InspectionPhotoArgs>
    {
        /// <summary>
        /// Injected services that the async Initialize overload uses to resolve the inspection, its
        /// vehicle, the fleet tires and the master damage and layout data.
        /// </summary>
        private readonly IFleetService _fleetService;
        private readonly IUntrackedInspectionService _untrackedInspectionService;
        private readonly IVehicleService _vehicleService;
        private readonly IMasterService _masterService;
        private readonly ISessionService _sessionService;
        private readonly IMvxNavigationService navigationService;

        /// <summary>
        /// Holds the argument from Prepare until Initialize reads it. It stays null if the page was
        /// opened without an argument, and then nothing is loaded.
        /// </summary>
        private InspectionPhotoArgs inspectionPhotoArgs;

        private readonly IVehicleLayoutUserControlViewModel _vehicleLayoutViewModel;
       
        /// <summary>
        /// Only the inspection details whose ImagePath is non-empty, so indexes into this list do
        /// not match indexes into UntrackedInspection.Details.
        /// </summary>
        private List<UntrackedInspectionDetail> _inspectionDetails;
        private bool _isImageAvailable;
        private string _inspectionDateText;
        private string _mountingPositionDescription;
        private DateTime _inspectionDate;
        private int _selectedInspectionId;

        private string _selectedVehicleNumber;
        private string _maximumPressure;
        private IReadOnlyCollection<Damage> _damages;
        private string _removalCause;
        private UntrackedInspection _untrackedInspection;
        private UntrackedInspectionDetail _untrackedInspectionDetail;
        /// <summary>
        /// Index into InspectionDetails, not into the full detail list of the inspection.
        /// </summary>
        private int _selectedIndexValue;
        /// <summary>
        /// Raised with a null sender and null args once the async load ends, because the Task from
        /// Initialize completes before the data arrives.
        /// </summary>
        public event EventHandler onLoaded;

        /// <summary>
        /// Gets the get vehicle layout view model.
        /// </summary>
        public IVehicleLayoutUserControlViewModel VehicleLayoutViewModel
        {
            get { return _vehicleLayoutViewModel; }

        }

        /// <summary>
        /// Initializes a new instance of the <see cref="InspectionPhotoReportPageViewModel" /> class.
        /// </summary>
        /// <param name="resourceLoader">The resource loader.</param>
        /// <param name="sessionService">The session service.</param>
        /// <param name="fleetService">The fleet service.</param>
        /// <param name="untrackedInspectionService">The untracked inspection service.</param>
        /// <param name="vehicleService">The vehicle service.</param>
        /// <param name="masterService">The master service.</param>
        /// <param name="vehicleLayoutViewModel">The vehicle layout view model.</param>
        /// <param name="navigationService">The navigation service.</param>
        public InspectionPhotoReportPageViewModel(IResourceLoader resourceLoader, ISessionService sessionService, IFleetService fleetService, IUntrackedInspectionService untrackedInspectionService, IVehicleService vehicleService,
            IMasterService masterService, IVehicleLayoutUserControlViewModel vehicleLayoutViewModel, IMvxNavigationService navigationService)
        {
            ResourceLoader = resourceLoader;
            _fleetService = fleetService;
            _untrackedInspectionService = untrackedInspectionService;
            _vehicleService = vehicleService;
            _masterService = masterService;
            _sessionService = sessionService;

            this.navigationService = navigationService;

            _vehicleLayoutViewModel = vehicleLayoutViewModel;

            // Starts false. It is set to true only after a load finds no detail with an image.
            IsImageAvailable = false;

            GoBackCommand = new MvxCommand(DoGoBack);
        }

        /// <summary>
        /// Does the go back.
        /// </summary>
        private async void DoGoBack()
        {
            // Each Remove is awaited in turn, so the page closes only after all four session keys
            // are cleared.
            await _sessionService.Remove("paramTo");
            await _sessionService.Remove("VehicleId");
            await _sessionService.Remove("FleetId");
            await _sessionService.Remove("InspectionDate");
            await navigationService.Close(this);
        }

        /// <summary>
        /// Gets the inspection details.
        /// </summary>
        /// <value>
        /// The inspection details.
        /// </value>
        public List<UntrackedInspectionDetail> InspectionDetails
        {
            get { return _inspectionDetails; }
            private set
            {
                _inspectionDetails = value;
                RaisePropertyChanged(() => InspectionDetails);
            }
        }

        /// <summary>
        /// Gets whether the control is avilable
        /// </summary>
        public bool IsImageAvailable
        {
            get { return _isImageAvailable; }
            private set
            {
                _isImageAvailable = value;
                RaisePropertyChanged(() => IsImageAvailable);
            }
        }

        /// <summary>
        /// Gets the inspection date text.
        /// </summary>
        /// <value>
        /// The inspection date text.
        /// </value>
        public string InspectionDateText
        {
            get { return _inspectionDateText; }
            private set
            {
                _inspectionDateText = value;
                RaisePropertyChanged(() => InspectionDateText);
            }
        }

        /// <summary>
        /// Gets the mounting position description.
        /// </summary>
        /// <value>
        /// The mounting position description.
        /// </value>
        public string MountingPositionDescription
        {
            get { return _mountingPositionDescription; }
            private set
            {
                _mountingPositionDescription = value;
                RaisePropertyChanged(() => MountingPositionDescription);
            }
        }

        /// <summary>
        /// Gets the inspection date.
        /// </summary>
        /// <value>
        /// The inspection date.
        /// </value>
        public DateTime InspectionDate
        {
            get { return _inspectionDate; }
            private set
            {
                _inspectionDate = value;
                RaisePropertyChanged(() => InspectionDate);
            }
        }

        /// <summary>
        /// Gets the selected inspection identifier.
        /// </summary>
        /// <value>
        /// The inspection identifier.
        /// </value>
        [RestorableState]
        public int SelectedInspectionID
        {
            get { return _selectedInspectionId; }
            private set
            {
                _selectedInspectionId = value;
                RaisePropertyChanged(() => SelectedInspectionID);
            }
        }

        /// <summary>
        /// Gets the selected vehicle number.
        /// </summary>
        /// <value>
        /// The selected vehicle number.
        /// </value>
        [RestorableState]
        public string SelectedVehicleNumber
        {
            get { return _selectedVehicleNumber; }
            private set
            {
                _selectedVehicleNumber = value;
                RaisePropertyChanged(() => SelectedVehicleNumber);
            }
        }
        /// <summary>
        /// Gets the maximum pressure.
        /// </summary>
        /// <value>
        /// The maximum pressure.
        /// </value>
        [RestorableState]
        public string MaximumPressure
        {
            get { return _maximumPressure; }
            private set
            {
                _maximumPressure = value;
                RaisePropertyChanged(() => MaximumPressure);
            }
        }

        /// <summary>
        /// Get: List of external damages.
        /// Set: Sets list of external damages.
        /// </summary>
        [RestorableState]
        public IReadOnlyCollection<Damage> Damages
        {
            get { return _damages; }
            private set
            {
                _damages = value;
                RaisePropertyChanged(() => Damages);
            }
        }

        /// <summary>
        /// Gets the removal cause.
        /// </summary>
        /// <value>
        /// The removal cause.
        /// </value>
        public string RemovalCause
        {
            get { return _removalCause; }
            // This setter is public, but this class itself sets it only from the selected detail's
            // DamageName.
            set
            {
                _removalCause = value;
                RaisePropertyChanged(() => RemovalCause);
            }
        }

        /// <summary>
        /// Gets the untracked inspection.
        /// </summary>
        /// <value>
        /// The untracked inspection.
        /// </value>
        [RestorableState]
        public UntrackedInspection UntrackedInspection
        {
            get { return _untrackedInspection; }
            private set
            {
                _untrackedInspection = value;
                RaisePropertyChanged(() => UntrackedInspection);
            }
        }

        [RestorableState]
        public UntrackedInspectionDetail UntrackedInspectionDetail
        {
            get { return _untrackedInspectionDetail; }
            private set
            {
                _untrackedInspectionDetail = value;
                RaisePropertyChanged(() => UntrackedInspectionDetail);
            }
        }

        /// <summary>
        /// Gets or sets the index of the selected Inspection.
        /// </summary>
        public int SelectedIndexValue
        {
            get { return _selectedIndexValue; }
            set
            {
                _selectedIndexValue = value;

                // The value is stored even when it is out of range. Title and RemovalCause change
                // only if the list exists, the index lies in 0..Count-1 and the entry is non-null.
                // For example, with Count 3, a value of 3 or the -1 from a failed FindIndex leaves
                // both unchanged.
                if (InspectionDetails != null && _selectedIndexValue >= 0 && InspectionDetails.Count > _selectedIndexValue && InspectionDetails[SelectedIndexValue] != null)
                {
                    Title = InspectionDetails[_selectedIndexValue].TireProductName;
                    RemovalCause = InspectionDetails[_selectedIndexValue].DamageName;
                }

                RaisePropertyChanged(() => SelectedIndexValue);
            }
        }

        /// <summary>
        /// The async overload returns void and is not awaited, so base.Initialize runs and this
        /// Task completes while the load is still in progress. Callers should use onLoaded instead.
        /// </summary>
        public override Task Initialize()
        {
            if (inspectionPhotoArgs != null)
            { Initialize(inspectionPhotoArgs); }
            return base.Initialize();

        }

        /// <summary>
        /// Initialize the viewmodel
        /// </summary>
        public async void Initialize(InspectionPhotoArgs navigationParameter)
        {
            // Returning here skips onLoaded as well.
            if (navigationParameter == null)
            {
                return;
            }
            SelectedInspectionID = navigationParameter.SelectedInspectionId;
            UntrackedInspection = await _untrackedInspectionService.GetInspectionAsync(SelectedInspectionID);

            if (UntrackedInspection != null)
            {
                // Details with a null or empty ImagePath are dropped, so a detail without a photo
                // can never be selected.
                InspectionDetails = UntrackedInspection.Details
                                            .Where(x => x.ImagePath != "" && x.ImagePath != null).ToList();


                if (!string.IsNullOrEmpty(navigationParameter.MountingPositionCode))
                {
                    // FindIndex returns -1 when no photographed detail has this position, and the
                    // setter then keeps Title unchanged. When no code is given, the index keeps
                    // its current value, which is 0 on a new instance.
                    SelectedIndexValue = InspectionDetails.FindIndex(x => x.MountingPositionCode == navigationParameter.MountingPositionCode);
                }

                // When InspectionDateTime is null, InspectionDate keeps its previous value
                // (DateTime.MinValue on a new instance), and that value is what gets formatted
                // below.
                if (UntrackedInspection.InspectionDateTime != null)
                {
                    InspectionDate = (DateTime)UntrackedInspection.InspectionDateTime;
                }

                // The format uses the current culture's full month name with no commas, so 5 March
                // 2020 gives "March 05 2020" in English.
                InspectionDateText = InspectionDate.ToString("MMMM dd yyyy");

                var vehicle = await _vehicleService.GetVehicleAsync(UntrackedInspection.IndividualVehicleId);

                SelectedVehicleNumber = vehicle.Number;
                // MaxPressureMismatch is shown as text, formatted with the current culture.
                MaximumPressure = vehicle.MaxPressureMismatch.ToString();

                var fleetVehicleType = await _fleetService.GetFleetVehicleTypeAsync(vehicle.FleetVehicleTypeId);

                IList<VehicleLayoutMountingPosition> vehicleLayoutMountingPositions = null;

                // When the fleet vehicle type is not found, Damages is not loaded and the layout
                // positions stay null. Damage names are then resolved from whatever Damages
                // already holds, and mounting position descriptions are left untouched.
                if (fleetVehicleType != null)
                {
                    Damages = await _masterService.GetDamagesAsync();
                    vehicleLayoutMountingPositions = await _masterService.GetVehicleLayoutMountingPositionsWithoutSPAsync(fleetVehicleType.VehicleLayoutId);
                }

                foreach (var inspection in InspectionDetails)
                {
                    inspection.DamageName = _untrackedInspectionService.GetDamageName(Damages, inspection);

                    if (string.IsNullOrEmpty(inspection.Comments))
                    {
                        inspection.IsCommentAvailable = false;
                    }
                    else
                    {
                        inspection.IsCommentAvailable = true;
                    }

                    if (vehicleLayoutMountingPositions != null)
                    {
                        // FirstOrDefault with ?. sets the description to null when no layout
                        // position matches the detail's code.
                        inspection.MountingPositionDescription = vehicleLayoutMountingPositions.FirstOrDefault(v => v.MountingPositionCode == inspection.MountingPositionCode)?.Description;
                    }

                    // Missing ids become 0 before the lookups. The new tire lookup below runs for
                    // every detail, even when its id is 0.
                    var fleetRetreadId = inspection.FleetRetreadId ?? 0;

                    var fleetNewTireId = inspection.FleetNewTireId ?? 0;

                    FleetNewTire fleetNewTire = await _fleetService.GetFleetNewTireByIdAsync(fleetNewTireId);

                    var tireProduct = fleetNewTire?.ProductName;

                    var tireLife = inspection.Life == null ? (int?)null : (int)inspection.Life;

                    // A retread suffix is added only for a life above zero. A new tire "A", Life 2
                    // and a retread "B" give "A-2-B". A missing new tire gives "-2-B", and a
                    // missing retread gives "A-2-".
                    if (tireLife != null && tireLife > 0)
                    {
                        var fleetRetread = await _fleetService.GetFleetRetreadByIdAsync(fleetRetreadId);

                        tireProduct = tireProduct + "-" + inspection.Life + "-" + fleetRetread?.ProductName;
                    }

                    inspection.TireProductName = tireProduct;

                    // This runs on every pass of the loop, so Title settles only once the selected
                    // detail has been processed. With index 1, the first pass copies detail 1's
                    // TireProductName before it has been computed, and the second pass copies the
                    // real value. An index of -1 skips this block.
                    if (InspectionDetails.Count() > 0 && SelectedIndexValue >= 0)
                    {
                        Title = InspectionDetails[SelectedIndexValue].TireProductName;
                        RemovalCause = InspectionDetails[SelectedIndexValue].DamageName;
                    }
                }

                // The flag is inverted: it is true only when no detail has an image, and false
                // when at least one does.
                if (InspectionDetails.Any())
                {
                    IsImageAvailable = false;
                }
                else
                {
                    IsImageAvailable = true;
                }
            }
            // Also raised when the inspection lookup returned null, in which case none of the
            // detail properties were changed.
            onLoaded?.Invoke(null, null);
        }


        /// <summary>
        /// Preparing the view model
        /// </summary>
        /// <param name="parameter"></param>
        public void Prepare(InspectionPhotoArgs parameter)
        {
            // Only stores the argument. All loading waits for Initialize, which MvvmCross calls
            // after Prepare.
            inspectionPhotoArgs = parameter;
        }

    }
}
