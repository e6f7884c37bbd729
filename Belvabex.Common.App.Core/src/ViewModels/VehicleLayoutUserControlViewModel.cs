/*
 * Turns vehicle layout data into bindable state for a wheel diagram. RedrawLayoutAsync either
 * loads mounting positions and axles through the master and account services or takes them
 * directly. It then hides every line and the old wheels, and rebuilds WheelPositions as
 * VehicleLayoutWheelPosition items coloured from the current colour scheme. A tap on a wheel,
 * through its OnTapCommand or through MountingPositionSelectedCommand, publishes a
 * VehicleControlMessage carrying that wheel's mounting position code. Colour changes such as
 * selection, inspection status, focus and resets go to a new VehicleLayoutControlColorHandler
 * built on this instance, while the spare tire's colour lives in SPBackgroundColor. Redraws and
 * colour updates then publish a UIActionMessage, unless CanPublishMvxMessage is false or no
 * messenger is set.
 */
using Belvabex.Common.App.Core.Messages;
using Belvabex.Common.App.Core.Models;
using Belvabex.Common.App.Core.ModelExtensionMethods;
using Belvabex.Common.App.Core.ViewModels.Interfaces;
using Belvabex.Common.App.Core.ViewModels.Selection.Models;
using Belvabex.Common.App.Core.ViewModels.VehicleLayouts;
using Belvabex.ToolboxTouch.Domain.Enums;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Model.Interfaces;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Plugin.Messenger;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Belvabex.Common.App.Core.ViewModels
{
    /// <summary>
    /// Also serves as a list item: MainText is fixed and DisplayText, AdditionalText and Id are
    /// always null.
    /// </summary>
    public class VehicleLayoutUserControlViewModel : BaseViewModel, IVehicleLayoutUserControlViewModel, IVehicleLayoutWheelPositionCollection, IListItem, ISelectable, IHasDisplayText
    {
        private string _VehicleLayoutMPBackgroundBrush;

        /// <summary>
        /// Set to "#000000" at the start of every redraw; the private setter raises a change
        /// notification even when the value is the same.
        /// </summary>
        public string VehicleLayoutMPBackgroundBrush
        {
            get { return _VehicleLayoutMPBackgroundBrush; }
            private set
            {
                _VehicleLayoutMPBackgroundBrush = value;
                RaisePropertyChanged(() => VehicleLayoutMPBackgroundBrush);
            }
        }

        private string _VehicleLayoutMPForegroundBrush;

        /// <summary>
        /// Set only once in the constructor in this class; nothing here changes it afterwards.
        /// </summary>
        public string VehicleLayoutMPForegroundBrush
        {
            get { return _VehicleLayoutMPForegroundBrush; }
            private set
            {
                _VehicleLayoutMPForegroundBrush = value;
                RaisePropertyChanged(() => VehicleLayoutMPForegroundBrush);
            }
        }

        private int height;

        /// <summary>
        /// Only ResetHeight writes this here, setting it to 0 when a redraw receives no mounting
        /// positions.
        /// </summary>
        public int Height
        {
            get => height;
            private set
            {
                height = value;
                RaisePropertyChanged(() => Height);
            }
        }

        /// <summary>
        /// Rebuilt by RedrawLayoutAsync: cleared and refilled only when mounting positions are
        /// supplied, and left in place with its items hidden when none are.
        /// </summary>
        public ICollection<VehicleLayoutWheelPosition> WheelPositions { get; } = new List<VehicleLayoutWheelPosition>();

        private VehicleLayoutWheelPosition f1L;

        /// <summary>
        /// One of the named wheel slot properties; like all of them it uses SetProperty, so
        /// bindings are notified only when a different instance is assigned.
        /// </summary>
        public VehicleLayoutWheelPosition F1L
        {
            get => f1L;
            set => SetProperty(ref f1L, value);
        }

        private VehicleLayoutWheelPosition f1R;

        public VehicleLayoutWheelPosition F1R
        {
            get => f1R;
            set => SetProperty(ref f1R, value);
        }

        private VehicleLayoutWheelPosition f2L;

        public VehicleLayoutWheelPosition F2L
        {
            get => f2L;
            set => SetProperty(ref f2L, value);
        }

        private VehicleLayoutWheelPosition f2R;

        public VehicleLayoutWheelPosition F2R
        {
            get => f2R;
            set => SetProperty(ref f2R, value);
        }

        private VehicleLayoutWheelPosition r1LO;

        public VehicleLayoutWheelPosition R1LO
        {
            get => r1LO;
            set => SetProperty(ref r1LO, value);
        }

        private VehicleLayoutWheelPosition r1LI;

        public VehicleLayoutWheelPosition R1LI
        {
            get => r1LI;
            set => SetProperty(ref r1LI, value);
        }

        private VehicleLayoutWheelPosition r1RO;

        public VehicleLayoutWheelPosition R1RO
        {
            get => r1RO;
            set => SetProperty(ref r1RO, value);
        }

        private VehicleLayoutWheelPosition r1RI;

        public VehicleLayoutWheelPosition R1RI
        {
            get => r1RI;
            set => SetProperty(ref r1RI, value);
        }

        private VehicleLayoutWheelPosition r2LO;

        public VehicleLayoutWheelPosition R2LO
        {
            get => r2LO;
            set => SetProperty(ref r2LO, value);
        }

        private VehicleLayoutWheelPosition r2LI;

        public VehicleLayoutWheelPosition R2LI
        {
            get => r2LI;
            set => SetProperty(ref r2LI, value);
        }

        private VehicleLayoutWheelPosition r2RO;

        public VehicleLayoutWheelPosition R2RO
        {
            get => r2RO;
            set => SetProperty(ref r2RO, value);
        }

        private VehicleLayoutWheelPosition r2RI;

        public VehicleLayoutWheelPosition R2RI
        {
            get => r2RI;
            set => SetProperty(ref r2RI, value);
        }

        private VehicleLayoutWheelPosition r3LO;

        public VehicleLayoutWheelPosition R3LO
        {
            get => r3LO;
            set => SetProperty(ref r3LO, value);
        }

        private VehicleLayoutWheelPosition r3LI;

        public VehicleLayoutWheelPosition R3LI
        {
            get => r3LI;
            set => SetProperty(ref r3LI, value);
        }

        private VehicleLayoutWheelPosition r3RO;

        public VehicleLayoutWheelPosition R3RO
        {
            get => r3RO;
            set => SetProperty(ref r3RO, value);
        }

        private VehicleLayoutWheelPosition r3RI;

        public VehicleLayoutWheelPosition R3RI
        {
            get => r3RI;
            set => SetProperty(ref r3RI, value);
        }

        private VehicleLayoutWheelPosition r4LO;

        public VehicleLayoutWheelPosition R4LO
        {
            get => r4LO;
            set => SetProperty(ref r4LO, value);
        }

        private VehicleLayoutWheelPosition r4LI;

        public VehicleLayoutWheelPosition R4LI
        {
            get => r4LI;
            set => SetProperty(ref r4LI, value);
        }

        private VehicleLayoutWheelPosition r4RO;

        public VehicleLayoutWheelPosition R4RO
        {
            get => r4RO;
            set => SetProperty(ref r4RO, value);
        }

        private VehicleLayoutWheelPosition r4RI;

        public VehicleLayoutWheelPosition R4RI
        {
            get => r4RI;
            set => SetProperty(ref r4RI, value);
        }

        private VehicleLayoutWheelPosition t1LO;

        public VehicleLayoutWheelPosition T1LO
        {
            get => t1LO;
            set => SetProperty(ref t1LO, value);
        }

        private VehicleLayoutWheelPosition t1LI;

        public VehicleLayoutWheelPosition T1LI
        {
            get => t1LI;
            set => SetProperty(ref t1LI, value);
        }

        private VehicleLayoutWheelPosition t1RO;

        public VehicleLayoutWheelPosition T1RO
        {
            get => t1RO;
            set => SetProperty(ref t1RO, value);
        }

        private VehicleLayoutWheelPosition t1RI;

        public VehicleLayoutWheelPosition T1RI
        {
            get => t1RI;
            set => SetProperty(ref t1RI, value);
        }

        private VehicleLayoutWheelPosition t2LO;

        public VehicleLayoutWheelPosition T2LO
        {
            get => t2LO;
            set => SetProperty(ref t2LO, value);
        }

        private VehicleLayoutWheelPosition t2LI;

        public VehicleLayoutWheelPosition T2LI
        {
            get => t2LI;
            set => SetProperty(ref t2LI, value);
        }

        private VehicleLayoutWheelPosition t2RO;

        public VehicleLayoutWheelPosition T2RO
        {
            get => t2RO;
            set => SetProperty(ref t2RO, value);
        }

        private VehicleLayoutWheelPosition t2RI;

        public VehicleLayoutWheelPosition T2RI
        {
            get => t2RI;
            set => SetProperty(ref t2RI, value);
        }

        private VehicleLayoutWheelPosition t3LO;

        public VehicleLayoutWheelPosition T3LO
        {
            get => t3LO;
            set => SetProperty(ref t3LO, value);
        }

        private VehicleLayoutWheelPosition t3LI;

        public VehicleLayoutWheelPosition T3LI
        {
            get => t3LI;
            set => SetProperty(ref t3LI, value);
        }

        private VehicleLayoutWheelPosition t3RO;

        public VehicleLayoutWheelPosition T3RO
        {
            get => t3RO;
            set => SetProperty(ref t3RO, value);
        }

        private VehicleLayoutWheelPosition t3RI;

        public VehicleLayoutWheelPosition T3RI
        {
            get => t3RI;
            set => SetProperty(ref t3RI, value);
        }

        private VehicleLayoutWheelPosition t4LO;

        public VehicleLayoutWheelPosition T4LO
        {
            get => t4LO;
            set => SetProperty(ref t4LO, value);
        }

        private VehicleLayoutWheelPosition t4LI;

        public VehicleLayoutWheelPosition T4LI
        {
            get => t4LI;
            set => SetProperty(ref t4LI, value);
        }

        private VehicleLayoutWheelPosition t4RO;

        public VehicleLayoutWheelPosition T4RO
        {
            get => t4RO;
            set => SetProperty(ref t4RO, value);
        }

        private VehicleLayoutWheelPosition t4RI;

        public VehicleLayoutWheelPosition T4RI
        {
            get => t4RI;
            set => SetProperty(ref t4RI, value);
        }

        private VehicleLayoutWheelPosition t5LO;

        public VehicleLayoutWheelPosition T5LO
        {
            get => t5LO;
            set => SetProperty(ref t5LO, value);
        }

        private VehicleLayoutWheelPosition t5LI;

        public VehicleLayoutWheelPosition T5LI
        {
            get => t5LI;
            set => SetProperty(ref t5LI, value);
        }

        private VehicleLayoutWheelPosition t5RO;

        public VehicleLayoutWheelPosition T5RO
        {
            get => t5RO;
            set => SetProperty(ref t5RO, value);
        }

        private VehicleLayoutWheelPosition t5RI;

        public VehicleLayoutWheelPosition T5RI
        {
            get => t5RI;
            set => SetProperty(ref t5RI, value);
        }

        private bool _isF1Visible;
        /// <summary>
        /// The line visibility flags below use private setters that raise a notification on every
        /// assignment, so SetLinesVisibiltyToFalse re-notifies the view even when a flag was
        /// already false.
        /// </summary>
        public bool IsF1Visible
        {
            get { return _isF1Visible; }
            private set
            {
                _isF1Visible = value;
                RaisePropertyChanged(() => IsF1Visible);
            }
        }

        private bool _isF2Visible;
        public bool IsF2Visible
        {
            get { return _isF2Visible; }
            private set
            {
                _isF2Visible = value;
                RaisePropertyChanged(() => IsF2Visible);
            }
        }

        private bool _isR1Visible;
        public bool IsR1Visible
        {
            get { return _isR1Visible; }
            private set
            {
                _isR1Visible = value;
                RaisePropertyChanged(() => IsR1Visible);
            }
        }

        private bool _isR2Visible;
        public bool IsR2Visible
        {
            get { return _isR2Visible; }
            private set
            {
                _isR2Visible = value;
                RaisePropertyChanged(() => IsR2Visible);
            }
        }

        private bool _isR3Visible;
        public bool IsR3Visible
        {
            get { return _isR3Visible; }
            private set
            {
                _isR3Visible = value;
                RaisePropertyChanged(() => IsR3Visible);
            }
        }

        private bool _isR4Visible;
        public bool IsR4Visible
        {
            get { return _isR4Visible; }
            private set
            {
                _isR4Visible = value;
                RaisePropertyChanged(() => IsR4Visible);
            }
        }

        private bool _isR1LongVisible;
        public bool IsR1LongVisible
        {
            get { return _isR1LongVisible; }
            private set
            {
                _isR1LongVisible = value;
                RaisePropertyChanged(() => IsR1LongVisible);
            }
        }

        private bool _isR2LongVisible;
        public bool IsR2LongVisible
        {
            get { return _isR2LongVisible; }
            private set
            {
                _isR2LongVisible = value;
                RaisePropertyChanged(() => IsR2LongVisible);
            }
        }

        private bool _isR3LongVisible;
        public bool IsR3LongVisible
        {
            get { return _isR3LongVisible; }
            private set
            {
                _isR3LongVisible = value;
                RaisePropertyChanged(() => IsR3LongVisible);
            }
        }

        private bool _isR4LongVisible;
        public bool IsR4LongVisible
        {
            get { return _isR4LongVisible; }
            private set
            {
                _isR4LongVisible = value;
                RaisePropertyChanged(() => IsR4LongVisible);
            }
        }

        private bool _isT4Visible;
        public bool IsT4Visible
        {
            get { return _isT4Visible; }
            private set
            {
                _isT4Visible = value;
                RaisePropertyChanged(() => IsT4Visible);
            }
        }

        private bool _isT4LongVisible;
        public bool IsT4LongVisible
        {
            get { return _isT4LongVisible; }
            private set
            {
                _isT4LongVisible = value;
                RaisePropertyChanged(() => IsT4LongVisible);
            }
        }

        private bool _isT5Visible;
        public bool IsT5Visible
        {
            get { return _isT5Visible; }
            private set
            {
                _isT5Visible = value;
                RaisePropertyChanged(() => IsT5Visible);
            }
        }

        private bool _isT5LongVisible;
        public bool IsT5LongVisible
        {
            get { return _isT5LongVisible; }
            private set
            {
                _isT5LongVisible = value;
                RaisePropertyChanged(() => IsT5LongVisible);
            }
        }

        private int _spineHeight = 0;
        /// <summary>
        /// Reset to 0 by SetLinesVisibiltyToFalse at the start of each redraw.
        /// </summary>
        public int SpineHeight
        {
            get { return _spineHeight; }
            private set
            {
                _spineHeight = value;
                RaisePropertyChanged(() => SpineHeight);
            }
        }

        /// <summary>
        /// Overwritten by every call to the synchronous RedrawLayoutAsync with its showSpareTire
        /// argument; being an auto-property it raises no change notification.
        /// </summary>
        public bool ShowSpareTire { get; set; }

        public bool ShowAxleNumber { get; set; } = true;
        /// <summary>
        /// Copied into each wheel's IsDisplayTextVisible when that wheel is built, so changing it
        /// later does not affect wheels already in WheelPositions.
        /// </summary>
        public bool ShowWheelText { get; set; } = true;
        /// <summary>
        /// Gates every message this class publishes: tap messages, layout-changed and redraw
        /// messages.
        /// </summary>
        public bool CanPublishMvxMessage { get; set; } = true;

        private string _F1LBackgroundColorB;

        public string F1LBackgroundColorB
        {
            get { return _F1LBackgroundColorB; }
            private set
            {
                _F1LBackgroundColorB = value;
                RaisePropertyChanged(() => F1LBackgroundColorB);
            }
        }

        private string _SPBackgroundColor;

        /// <summary>
        /// Holds the spare tire colour separately from the wheel items: reset to the scheme's
        /// default background and replaced by the first "SP" entry passed to
        /// UpdateButtonsBackground.
        /// </summary>
        public string SPBackgroundColor
        {
            get { return _SPBackgroundColor; }
            private set
            {
                _SPBackgroundColor = value;
                RaisePropertyChanged(() => SPBackgroundColor);
            }
        }

        private bool _isSPVisible;

        public bool IsSPVisible
        {
            get { return _isSPVisible; }
            private set
            {
                _isSPVisible = value;
                RaisePropertyChanged(() => IsSPVisible);
            }
        }

        /// <summary>
        /// Stored by each redraw before any wheel is built, because GetPreferredMountingDesription
        /// reads it while building each wheel's text.
        /// </summary>
        protected System.Nullable<byte> preferredMountingPositionDesc;

        /// <summary>
        /// Created in the constructor; it takes a mounting position code and follows the same
        /// publish path as each wheel's OnTapCommand.
        /// </summary>
        public MvxCommand<string> MountingPositionSelectedCommand { get; set; }


        private int _currentSelectedAxle = 0;

        public int CurrentSelectedAxle
        {
            get { return _currentSelectedAxle; }
            set
            {
                // SetProperty only notifies when the axle number actually changes.
                SetProperty<int>(ref _currentSelectedAxle, value);
            }
        }

        /// <summary>
        /// Fixed value; no method here changes it.
        /// </summary>
        public string AxleBackgroundColor => "#808080";

        private bool _isLoaded;

        public bool IsLoaded
        {
            get { return _isLoaded; }
            set { SetProperty(ref _isLoaded, value); }
        }

        /// <summary>
        /// Must be non-null before a redraw or a colour reset, since GetWheelPositionFrom and
        /// ResetToDefaultBackgroundColors read DefaultBackGroundColor from it directly.
        /// </summary>
        protected VehicleLayoutControlColorScheme colorScheme;

        /// <summary>
        /// Each publish method checks this for null before use.
        /// </summary>
        private IMvxMessenger _messenger;
        private readonly IMasterService _masterService;
        private readonly IAccountService _accountService;

        private VehicleLayoutDisplayOrientation layoutDisplayOrientation;
        private bool _isButtonBackGroundUpdated;

        public VehicleLayoutUserControlViewModel(
            IMasterService masterService,
            IMvxMessenger messenger,
            IAccountService accountService)
        {
            _masterService = masterService;
            _messenger = messenger;
            _accountService = accountService;

            // Building the tap command and the default colour scheme here means a redraw works
            // without SetDefaults being called first.
            MountingPositionSelectedCommand = new MvxCommand<string>(RaiseMountingPositionSelected);
            colorScheme = GetDefaultColorScheme();

            // Gives the foreground brush its only value in this class.
            VehicleLayoutMPForegroundBrush = "#000000";
        }

        /// <summary>
        /// Not read anywhere in this class.
        /// </summary>
        public VehicleLayoutButtonTextSize TextSize { get; set; }

        public VehicleLayoutDisplayOrientation LayoutDisplayOrientation
        {
            get
            {
                return layoutDisplayOrientation;
            }

            set
            {
                SetProperty(ref layoutDisplayOrientation, value);
            }
        }

        public event EventHandler onVehicleLoaded;

        /// <summary>
        /// Set to true after UpdateButtonsBackground(List&lt;string&gt;) finishes, and never reset
        /// to false here. The setter always raises a notification, so views are told again even
        /// when the flag is already true.
        /// </summary>
        public bool IsButtonBackGroundUpdated
        {
            get { return _isButtonBackGroundUpdated; }
            set
            {
                _isButtonBackGroundUpdated = value;
                RaisePropertyChanged(() => IsButtonBackGroundUpdated);
            }
        }

        public string MainText => "- -";
        public string DisplayText => null;
        public string AdditionalText => null;
        public int? Id => null;

        public string ImagePlaceholder { get; set; }

        /// <summary>
        /// A plain auto-property, so selecting this item raises no change notification.
        /// </summary>
        public bool IsSelected { get; set; }

        /// <summary>
        /// Awaits three service calls one after another and then hands the results to the
        /// synchronous overload. If GetUserCountryAsync returns null, the preference passed on is
        /// null and wheels show their plain Description. The overload returns void and is not
        /// awaited, so any error in it is handled by its own catch and never reaches this task.
        /// </summary>
        public async Task RedrawLayoutAsync(int vehicleLayoutId, bool showSpareTire = false)
        {
            var vehicleLayoutMPs = await _masterService
                .GetVehicleLayoutMountingPositionsAsync(vehicleLayoutId);
            var vehicleLayoutAxles = await _masterService
                .GetVehicleLayoutAxlesAsync(vehicleLayoutId);
            var userCountry = await _accountService.GetUserCountryAsync();
            
            RedrawLayoutAsync(vehicleLayoutMPs, vehicleLayoutAxles, userCountry?.PreferredMountingPositionDesc, showSpareTire);
        }

        /// <summary>
        /// Resets state, then rebuilds the wheels in a set order: store showSpareTire and the
        /// description preference, set the background brush, hide the existing wheels and all
        /// lines, and only then clear and refill WheelPositions. If the list is empty, the old
        /// wheels stay hidden and Height drops to 0. If it is not empty, a redraw message is
        /// published after the last wheel is added.
        /// </summary>
        public void RedrawLayoutAsync(
            IEnumerable<ToolboxTouch.Domain.Model.VehicleLayoutMountingPosition> mountingPositions,
            IEnumerable<ToolboxTouch.Domain.Model.VehicleLayoutAxle> axles,
            System.Nullable<byte> preferredMountingPositionDesc,
            bool showSpareTire = false)
        {
            // Any exception in the rebuild is sent to the analytics service instead of being
            // rethrown. One example is SingleOrDefault finding two axles with the same number. A
            // caller cannot tell a failed redraw from a successful one, and WheelPositions may
            // hold only the wheels added before the failure.
            try
            {
                ShowSpareTire = showSpareTire;
                this.preferredMountingPositionDesc = preferredMountingPositionDesc;
                VehicleLayoutMPBackgroundBrush = "#000000";
                // Runs over the wheels left from the previous redraw, before they are cleared, so
                // they stop drawing even when this call has no new positions.
                SetAllWheelPositionsVisibilityToFalse();
                SetLinesVisibiltyToFalse();

                if (mountingPositions.Any())
                {
                    WheelPositions.Clear();

                    if (showSpareTire)
                    {
                        // Spare tire coordinates are filled in only when spares are shown;
                        // otherwise the Where below drops spare tires altogether.
                        mountingPositions.PopulateSpareTireCoordinates();
                    }

                    var positions = showSpareTire
                        ? mountingPositions
                        : mountingPositions.Where(w => !w.IsSpareTire);

                    foreach (var vehicleLayoutMP in positions)
                    {
                        // Matches by axle number. Zero matches give a null axle, which is fine for
                        // spare tires only, because GetWheelPositionFrom reads the axle only when
                        // IsSpareTire is false. More than one match throws and ends up in the
                        // catch.
                        var correspondingAxle = axles.SingleOrDefault(
                            a => a.AxleNumber == vehicleLayoutMP.AxleNumber);

                        WheelPositions.Add(GetWheelPositionFrom(vehicleLayoutMP, correspondingAxle));
                    }

                    // Published only when positions were present, so views listening for the
                    // redraw message are not told about an empty layout.
                    RaiseVehicleRedrawLayoutMsg();
                }
                else
                {
                    ResetHeight();
                }
            }
            catch (Exception ex)
            {
                Mvx.IoCProvider.Resolve<IAnalyticsService>().TrackError(ex, null);
            }
        }

        /// <summary>
        /// Hides wheels by flag rather than removing them, so the collection keeps its items until
        /// the redraw clears it.
        /// </summary>
        private void SetAllWheelPositionsVisibilityToFalse()
        {
            foreach (var wheelposition in WheelPositions)
            {
                wheelposition.IsVisible = false;
            }
        }

        /// <summary>
        /// Hides every axle line, every long line, the spine and the spare tire marker, so a redraw
        /// starts from a blank diagram.
        /// </summary>
        private void SetLinesVisibiltyToFalse()
        {
            IsF1Visible = false;
            IsF2Visible = false;
            IsR1Visible = false;
            IsR2Visible = false;
            IsR3Visible = false;
            IsR4Visible = false;
            IsT4Visible = false;
            IsT5Visible = false;
            IsR1LongVisible = false;
            IsR2LongVisible = false;
            IsR3LongVisible = false;
            IsR4LongVisible = false;
            IsT4LongVisible = false;
            IsT5LongVisible = false;
            SpineHeight = 0;
            IsSPVisible = false;
        }

        public void ResetHeight()
        {
            Height = 0;
        }

        /// <summary>
        /// Builds one bindable wheel from a mounting position and its axle. For spare tires,
        /// IsFront and IsSteer are forced to false and YAxis comes from the position itself. For
        /// all other wheels, YAxis is the axle's YAxisGap and IsFront is true when AxleTypeId is 1,
        /// 4 or 8. For example, a non-spare wheel on an axle with AxleTypeId 4 and YAxisGap 120
        /// gets IsFront true and YAxis 120. Missing numeric values become 0 through
        /// GetValueOrDefault.
        /// </summary>
        protected VehicleLayoutWheelPosition GetWheelPositionFrom(
            Belvabex.ToolboxTouch.Domain.Model.VehicleLayoutMountingPosition mountingPosition,
            Belvabex.ToolboxTouch.Domain.Model.VehicleLayoutAxle axle)
        {
            // TextColor is null-conditional on the scheme but BackgroundColor is not, so a null
            // scheme stops the build at BackgroundColor. Each tap command captures its own
            // mounting position code.
            return new VehicleLayoutWheelPosition
            {
                Text = GetPreferredMountingDesription(mountingPosition),
                MountingCode = mountingPosition.MountingPositionCode,
                TextColor = colorScheme?.DefaultTextColor,
                IsFront = !mountingPosition.IsSpareTire && (axle.AxleTypeId == 1 || axle.AxleTypeId == 4 || axle.AxleTypeId == 8),
                AxleNumber = mountingPosition.AxleNumber.GetValueOrDefault(),
                XAxis = mountingPosition.XAxis.GetValueOrDefault(),
                YAxis = !mountingPosition.IsSpareTire ? axle.YAxisGap.GetValueOrDefault() : mountingPosition.YAxis.GetValueOrDefault(),
                Order = mountingPosition.Order.GetValueOrDefault(),
                IsSteer = !mountingPosition.IsSpareTire && axle.IsSteerAxle(),
                IsOuter = mountingPosition.IsOuterTire.GetValueOrDefault(),
                BackgroundColor = colorScheme.DefaultBackGroundColor,
                IsVisible = true,
                IsDisplayTextVisible = ShowWheelText,
                OnTapCommand = new MvxCommand(() => RaiseMountingPositionSelected(mountingPosition.MountingPositionCode))
            };
        }

        /// <summary>
        /// Returns USDescription only when the stored preference equals MountingPositionDesc.US; a
        /// null preference or any other value gives Description.
        /// </summary>
        protected string GetPreferredMountingDesription(
            Belvabex.ToolboxTouch.Domain.Model.VehicleLayoutMountingPosition mountingPosition)
        {
            if (preferredMountingPositionDesc.HasValue
                && preferredMountingPositionDesc.Value == (byte)MountingPositionDesc.US)
            {
                return mountingPosition.USDescription;
            }

            return mountingPosition.Description;
        }
        
        /// <summary>
        /// Both tap paths end here. Nothing is published when the messenger is null or publishing
        /// is turned off, so a tap then has no effect.
        /// </summary>
        private void RaiseMountingPositionSelected(string mountingPositionCode)
        {
            if (_messenger != null && CanPublishMvxMessage)
            {
                var msg = new VehicleControlMessage(this, mountingPositionCode);
                _messenger.Publish(msg);
            }
        }

        /// <summary>
        /// Wraps a single code in a list, so it gets the standard highlight colour through the list
        /// overload, which also clears earlier highlights.
        /// </summary>
        public void UpdateButtonBackground(string selectedMountingPositionCode)
        {
            var selectedPositions = new List<string>() { selectedMountingPositionCode };
            UpdateButtonsBackground(selectedPositions);
        }

        /// <summary>
        /// Only the handler acts on the scheme here; SPBackgroundColor and
        /// IsButtonBackGroundUpdated are left unchanged.
        /// </summary>
        public void ResetWheelPositionToDefaults(string mountingPositionCode)
        {
            var handler = new VehicleLayoutControlColorHandler(this);
            handler.ResetWheelPositionToDefaults(mountingPositionCode, colorScheme);
        }

        /// <summary>
        /// Fallback scheme used until SetDefaults supplies another; text and border share one
        /// colour.
        /// </summary>
        private VehicleLayoutControlColorScheme GetDefaultColorScheme()
        {
            return new VehicleLayoutControlColorScheme
            {
                DefaultBackGroundColor = "#FFFFFF",
                DefaultTextColor = "#808080",
                DefaultBorderColor = "#808080"
            };
        }

        /// <summary>
        /// The handler applies the status colours first. The layout-changed message is then
        /// published on the main thread, so UI listeners react after the colours are in place.
        /// </summary>
        public void SetConditionForWheelPosition(string mountingPositionCode, InspectionStatus damageLevel)
        {
            var handler = new VehicleLayoutControlColorHandler(this);
            handler.SetStatusForWheelPosition(mountingPositionCode, damageLevel, colorScheme);

            InvokeOnMainThread(() => RaiseVehicleSelectionMsg());
        }

        /// <summary>
        /// Pairs every code with the same highlight colour. After the update it sets
        /// IsButtonBackGroundUpdated, which the key-value overload alone does not do. Duplicate
        /// codes are passed through as they are.
        /// </summary>
        public void UpdateButtonsBackground(
            List<string> selectedMountingPositionCodes)
        {
            var selectedMountingPositions = new List<KeyValuePair<string, string>>();
            foreach (var mountingPosition in selectedMountingPositionCodes)
            {
                selectedMountingPositions.Add(new KeyValuePair<string, string>(mountingPosition, "#64A3D3"));
            }
            UpdateButtonsBackground(selectedMountingPositions);
            IsButtonBackGroundUpdated = true;
        }

        /// <summary>
        /// Resets all the buttons' background colors and updates the color for the given
        /// mounting position codes with the given color. The UI for the control
        /// will be updated to reflect the changes.
        /// </summary>
        /// <param name="selectedMountingPositionCodesWithColor">Mounting position codes along with the color the
        /// button should be.</param>
        public void UpdateButtonsBackground(
            List<KeyValuePair<string, string>> selectedMountingPositionCodesWithColor)
        {

            // The reset comes first, so positions selected by an earlier call lose their highlight
            // and only the codes in this list keep a colour.
            ResetToDefaultBackgroundColors();

            //update the background colors (borders too) of any mounting position in the passed in "update list"
            UpdateColorValuesForWheelPositions(selectedMountingPositionCodesWithColor);

            //important because all the color updates are done, platforms are setup to listen to change events, raise the change!
            RaiseSendSelectionForPlatforms();
        }

        /// <summary>
        /// Published by SetConditionForWheelPosition and, through RaiseSendSelectionForPlatforms,
        /// after every UpdateButtonsBackground call.
        /// </summary>
        public void RaiseVehicleSelectionMsg()
        {
            if (_messenger != null && CanPublishMvxMessage)
            {
                _messenger.Publish(new UIActionMessage(this, "VEHICLELAYOUTCHANGED"));
            }
        }

        /// <summary>
        /// Published only by the synchronous RedrawLayoutAsync, after a non-empty rebuild.
        /// </summary>
        public void RaiseVehicleRedrawLayoutMsg()
        {
            if (_messenger != null && CanPublishMvxMessage)
            {
                _messenger.Publish(new UIActionMessage(this, "VEHICLELAYOUTREDRAW"));
            }
        }

        /// <summary>
        /// The handler colours the wheel items. The spare tire is read here from the key "SP": if
        /// it appears more than once the first entry's colour wins, and if it is missing
        /// SPBackgroundColor keeps the default set by the preceding reset.
        /// </summary>
        private void UpdateColorValuesForWheelPositions(
            List<KeyValuePair<string, string>> selectedMountingPositionCodesWithColor)
        {
            var handler = new VehicleLayoutControlColorHandler(this);
            handler.UpdateButtonsBackground(selectedMountingPositionCodesWithColor, colorScheme);

            var queriedMountingPosition = selectedMountingPositionCodesWithColor
                .Where(mp => mp.Key == "SP");

            if (queriedMountingPosition.Any())
            {
                SPBackgroundColor = queriedMountingPosition.First().Value;
            }
        }

        /// <summary>
        /// Only forwards to RaiseVehicleSelectionMsg, so it follows the same messenger and
        /// CanPublishMvxMessage checks.
        /// </summary>
        private void RaiseSendSelectionForPlatforms()
        {
            RaiseVehicleSelectionMsg();
        }

        //reset all the buttons colors to defaults
        public void ResetToDefaultBackgroundColors()
        {
            // Each colour operation uses a new handler built on this instance, so any state it
            // relies on lives in this view model and not in the handler.
            var handler = new VehicleLayoutControlColorHandler(this);
            handler.ResetToDefaultBackgroundColors(colorScheme);

            SPBackgroundColor = colorScheme.DefaultBackGroundColor;
        }

        /// <summary>
        /// Replaces the scheme and immediately repaints with it; wheels built later also take their
        /// default colours from it. Passing null is not supported, because the reset reads
        /// DefaultBackGroundColor from the scheme.
        /// </summary>
        public void SetDefaults(VehicleLayoutControlColorScheme colorScheme)
        {
            this.colorScheme = colorScheme;
            ResetToDefaultBackgroundColors();
        }

        /// <summary>
        /// Unlike SetConditionForWheelPosition, the focus methods publish no message in this class.
        /// </summary>
        public void SetWheelPositionToFocused(string mountingPositionCode)
        {
            var handler = new VehicleLayoutControlColorHandler(this);
            handler.SetWheelPositionToFocused(mountingPositionCode, colorScheme);
        }

        public void SetAxlePositionToFocused(int axleCode)
        {
            var handler = new VehicleLayoutControlColorHandler(this);
            handler.SetAxlePositionToFocused(axleCode, colorScheme);
        }

        /// <summary>
        /// Same as setting CurrentSelectedAxle, which notifies only when the value changes.
        /// </summary>
        public void SetCurrentSelectedAxle(int currentSelectedAxle)
        {
            CurrentSelectedAxle = currentSelectedAxle;
        }

    }
}
