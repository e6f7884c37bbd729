/*
 * Draws a vehicle's wheels, axles and axle numbers as views inside a ConstraintLayout, and
 * recolours or removes them in response to UIActionMessage messages. On a redraw message the old
 * views are removed first. New wheel, horizontal-axle, vertical-axle and label views are then
 * built from the view model's WheelPositions and added to the layout. A ConstraintSet places them
 * as pixel offsets from two guidelines. The created views are kept in fields so later recolour and
 * remove messages can reach them, and OnAttach and OnCreateView must have run first, because
 * building needs the stored context and the layout found in the inflated view.
 */
namespace Belvabex.ToolboxTouch.Droid.App.Fragments
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Android.Content;
    using Android.OS;
    using Android.Views;
    using Android.Widget;
    using AndroidX.ConstraintLayout.Widget;
    using Belvabex.Common.App.Core.Messages;
    using Belvabex.Common.App.Core.Models;
    using Belvabex.Common.App.Core.Utilities;
    using Belvabex.Common.App.Core.ViewModels;
    using Graphics = Android.Graphics;
    using MvvmCross.Platforms.Android.Views.Fragments;
    using MvvmCross.Plugin.Messenger;
    using Microsoft.AppCenter.Crashes;

    public class VehicleLayout : MvxFragment<VehicleLayoutUserControlViewModel>
    {
        /// <summary>
        /// Sizes and gaps in dp, which DpToPx scales by _density. WheelWidth plus
        /// SpaceBetweenWheels equals WheelHeight (66), so multiplying a column count by WheelHeight
        /// moves by whole columns.
        /// </summary>
        private const int WheelWidth = 56;
        private const int WheelHeight = 66;
        private const int SpaceBetweenWheels = 10;
        private const int WheelRotation = 10;
        private const int AxleWidth = 2;
        private const int LastWheelMarginInTheAxle = 8;
        private const int AxleLabelLeftSideMargin = 12;

        /// <summary>
        /// Static, so one subscription is shared by all instances. OnCreate drops the subscription
        /// the previous instance left before adding its own, so only the newest instance gets
        /// messages.
        /// </summary>
        static MvxSubscriptionToken _token;

        IMvxMessenger _messenger;

        private int _vguidelineId;
        private int _hguidelineId;
        private float _density;
        /// <summary>
        /// Views from the latest draw, kept so recolour and remove messages can find them.
        /// RemoveExistingVehicleLayout detaches them from the layout but leaves these lists filled.
        /// </summary>
        private List<Wheel> _bWheels;
        private List<Axle> _hAxles;
        private Axle _vAxle;
        private List<AxleLabel> _tAxleLabels;
        private ConstraintLayout _vehicleLayout;
        private Context _context;

        public VehicleLayoutUserControlViewModel VehicleLayoutViewModelObject { get; set; }


        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            if (_token != null)
            {
                _messenger = DependencyManager.Resolve<IMvxMessenger>();
                _messenger.Unsubscribe<UIActionMessage>(_token);
                _token = null;
            }

            if (_token == null)
            {
                _messenger = DependencyManager.Resolve<IMvxMessenger>();
                _token = _messenger.Subscribe<UIActionMessage>(OnActionMessage);
            }
        }

        /// <summary>
        /// Chooses the action by message header and ignores unknown headers. The sender, cast to
        /// the view model, is used only by the recolour and redraw cases.
        /// </summary>
        private void OnActionMessage(UIActionMessage actionDetail)
        {
            var viewModel = actionDetail.Sender as VehicleLayoutUserControlViewModel;
            var header = actionDetail.Header;

            switch (header)
            {
                case "REMOVELAYOUT":
                    this.RemoveExistingVehicleLayout();

                    break;
                case "VEHICLELAYOUTCHANGED":
                    try
                    {
                        // Color.ParseColor throws on a string it cannot read. The catch below
                        // reports this through App Center and keeps any colours already changed.
                        var axleBackgroundColor = Graphics.Color.ParseColor(viewModel.AxleBackgroundColor);
                        var vehicleLayoutMpForegroundBrush = Graphics.Color.ParseColor(viewModel.VehicleLayoutMPForegroundBrush);
                        // Changing the wheel color
                        if (this.View != null)
                        {
                            foreach (var wheelPosition in viewModel.WheelPositions)
                            {
                                // Wheels are matched by mounting code. A position with no drawn
                                // wheel is skipped, and only the first wheel with a matching code
                                // is recoloured.
                                var bWheel = _bWheels.Find(w => w.Code == wheelPosition.MountingCode);
                                if (bWheel != null)
                                {
                                    SetWheelColor(bWheel, Graphics.Color.ParseColor(wheelPosition.BackgroundColor), Graphics.Color.ParseColor(wheelPosition.TextColor));
                                }
                            }

                            //Updating line color
                            if (_hAxles != null)
                            {
                                foreach (var hAxle in _hAxles)
                                {
                                    hAxle.SetBackgroundColor(axleBackgroundColor);
                                }
                            }

                            if (_vAxle != null)
                            {
                                _vAxle.SetBackgroundColor(axleBackgroundColor);
                            }

                            //Changing Axle Text Color
                            if (_tAxleLabels != null)
                            {
                                foreach (var aLabel in _tAxleLabels)
                                {
                                    // Axle labels use the axle colour as their text colour.
                                    aLabel.SetTextColor(axleBackgroundColor);
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        Crashes.TrackError(e);
                    }
                    break;
                case "VEHICLELAYOUTREDRAW":
                    // Removes the old views first so a redraw does not leave the previous layout's
                    // views in the ConstraintLayout.
                    this.RemoveExistingVehicleLayout();
                    this.DrawVehicleLayout(viewModel);
                    break;
            }
        }

        /// <summary>
        /// Mutate gives this wheel its own drawable state, so changing its colour does not change
        /// other wheels whose backgrounds come from the same resource. If the background is not a
        /// GradientDrawable, only the text colour changes.
        /// </summary>
        private static void SetWheelColor(Wheel bWheel, Graphics.Color backgroundColor, Graphics.Color textColor)
        {
            if (bWheel.Background is Graphics.Drawables.GradientDrawable)
            {
                (bWheel.Background.Mutate() as Graphics.Drawables.GradientDrawable).SetColor(backgroundColor);
            }

            bWheel.SetTextColor(textColor);
        }

        private static void SetWheelColor(Wheel bWheel, string backgroundColor, string textColor)
        {
            SetWheelColor(bWheel, Graphics.Color.ParseColor(backgroundColor), Graphics.Color.ParseColor(textColor));
        }

        private void DrawVehicleLayout(VehicleLayoutUserControlViewModel viewModel)
        {
            _vguidelineId = Resource.Id.vLeftVehicleLayoutTouchCardleftGuideline;
            _hguidelineId = Resource.Id.hLeftVehicleLayoutTouchDevicecardtopGuideline;
            // Max throws if WheelPositions is empty. maxWheelInAxle is the largest number of
            // wheels on one axle plus one; for example, axles with 2 and 4 wheels give 5.
            var maxAxleNumber = viewModel.WheelPositions.Max(w => w.AxleNumber);
            var maxWheelInAxle = viewModel
                .WheelPositions
                .GroupBy(w => w.AxleNumber)
                .Max(g => g.Count()) + 1;

            _bWheels?.Clear();
            _hAxles?.Clear();
            // Density must be read before the create methods run, because all their dp-to-pixel
            // sizes use it.
            _density = this.Resources.DisplayMetrics.Density;
            _bWheels = this.CreateVehicleWheels(viewModel.WheelPositions, maxAxleNumber, maxWheelInAxle);
            _hAxles = this.CreateHorizontalAxles(viewModel.WheelPositions);
            _vAxle = this.CreateVerticalAxle(viewModel.WheelPositions);
            _tAxleLabels = this.CreateAxleLabels(viewModel.WheelPositions);

            this.AddWheelsToLayout(_bWheels, _vehicleLayout);
            this.AddAxlesToLayout(_hAxles, _vAxle, _vehicleLayout);
            this.AddAxleLabelsToLayout(_tAxleLabels, _vehicleLayout);

            // Constraints are applied after the views are added, because the set refers to them by
            // the ids generated while building them.
            var constraintSet = this.CreateConstrantSet(_vehicleLayout, _bWheels, _tAxleLabels, _hAxles, _vAxle);
            constraintSet.ApplyTo(_vehicleLayout);
        }

        private void RemoveExistingVehicleLayout()
        {
            if (_bWheels != null)
            {
                foreach (var wheel in _bWheels)
                {
                    _vehicleLayout.RemoveView(wheel);
                }
            }

            if (_hAxles != null)
            {
                foreach (var hAxle in _hAxles)
                {
                    _vehicleLayout.RemoveView(hAxle);
                }
            }

            if (_vAxle != null)
            {
                _vehicleLayout.RemoveView(_vAxle);
            }

            if (_tAxleLabels != null)
            {
                foreach (var aLabel in _tAxleLabels)
                {
                    _vehicleLayout.RemoveView(aLabel);
                }
            }
        }

        /// <summary>
        /// The context stored here is used to construct every wheel, axle and label view.
        /// </summary>
        public override void OnAttach(Context context)
        {
            base.OnAttach(context);
            this._context = context;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.fragment_vehiclelayout, container, false);
            // Every draw and remove works on this inner ConstraintLayout, not on the inflated
            // root.
            _vehicleLayout = view.FindViewById<ConstraintLayout>(Resource.Id.clLeftVehicleLayoutTouch);

            return view;
        }

        /// <summary>
        /// Builds one button per wheel position, going axle by axle from 1 to noOfAxle, so
        /// positions with an axle number outside that range are not drawn. Each Wheel stores its
        /// pixel offsets and the flags that CreateConstrantSet reads. All wheels share one
        /// LayoutParams instance.
        /// </summary>
        private List<Wheel> CreateVehicleWheels(ICollection<VehicleLayoutWheelPosition> wheels, int noOfAxle, int maxWheelInAxle)
        {
            var wParams = new ViewGroup.LayoutParams(DpToPx(WheelWidth, this._density), DpToPx(WheelHeight, this._density));
            int lastWheelOrder = -1;
            int wheelInAxle = 0;
            var wheelsInLayout = new List<Wheel>();

            for (var i = 1; i <= noOfAxle; i++)
            {
                var wheelsInAxle = wheels.Where(w => w.AxleNumber == i).OrderBy(w => w.Order);
                if (wheelsInAxle.Any())
                {
                    // The wheel with the highest Order on the axle is marked last; if several
                    // wheels share that Order, each of them is marked last.
                    lastWheelOrder = wheelsInAxle.Max(w => w.Order);
                    wheelInAxle = wheelsInAxle.Count();

                    foreach (var wheel in wheelsInAxle)
                    {
                        var bWheel = new Wheel(this._context);
                        bWheel.Id = View.GenerateViewId();
                        bWheel.SetBackgroundResource(Resource.Drawable.circle8);
                        SetWheelColor(bWheel, wheel.BackgroundColor, wheel.TextColor);
                        bWheel.LayoutParameters = wParams;
                        // Shows only the second dash-separated part of the text; for example,
                        // "A-B-C" shows "B".
                        bWheel.Text = wheel.Text.Contains("-") ? wheel.Text.Split('-')[1] : wheel.Text;
                        // A grid cell is one wheel plus one gap. At density 2 a wheel is 112 px
                        // and a gap is 20 px, so XAxis 3 gives (3 - 1) * 132 = 264 px.
                        bWheel.PositionX = (wheel.XAxis - 1) * (bWheel.LayoutParameters.Width + DpToPx(SpaceBetweenWheels, this._density));
                        bWheel.PositionY = (wheel.YAxis - 1) * (bWheel.LayoutParameters.Height + DpToPx(SpaceBetweenWheels, this._density));
                        bWheel.IsSteerWheel = wheel.IsFront;
                        bWheel.Code = wheel.MountingCode;
                        bWheel.IsLastWheelInAxle = lastWheelOrder == wheel.Order;
                        bWheel.IsSingleWheelInAxle = wheelInAxle == 1;
                        bWheel.IsLastRowWheel = wheel.AxleNumber == noOfAxle;
                        // The lambda captures this iteration's wheel, so each button sends its own
                        // mounting code to its own command.
                        bWheel.Click += (sender, eventArgs) => { wheel.OnTapCommand.Execute(wheel.MountingCode); };

                        wheelsInLayout.Add(bWheel);
                    }
                }
            }

            return wheelsInLayout;
        }

        /// <summary>
        /// Builds one horizontal line per axle number, in axle order. The line's row comes from the
        /// YAxis of the first wheel in the group.
        /// </summary>
        private List<Axle> CreateHorizontalAxles(ICollection<VehicleLayoutWheelPosition> wheels)
        {
            var axles = new List<Axle>();
            var grouped = wheels.GroupBy(w => w.AxleNumber);

            foreach (var g in grouped.OrderBy(g => g.Key))
            {
                var minXAxis = g.Min(v => v.XAxis);
                var maxXAxis = g.Max(v => v.XAxis);
                var axleNumber = g.FirstOrDefault().YAxis;

                // The width spans from the first wheel's column to the last wheel's column, minus
                // one gap. Columns 1 to 4 give 3 * 66 - 10 = 188 dp, with each part converted to
                // pixels separately.
                var aParams = new ViewGroup.LayoutParams(DpToPx((maxXAxis - minXAxis) * WheelHeight, this._density) - DpToPx(SpaceBetweenWheels, this._density), DpToPx(AxleWidth, this._density));
                var axle = new Axle(this._context);
                axle.Id = View.GenerateViewId();
                axle.SetBackgroundColor(Graphics.Color.Black);
                axle.LayoutParameters = aParams;
                // For minXAxis 1 this is 28 dp, half a wheel width, which is the centre of the
                // first column.
                axle.PositionX = DpToPx((minXAxis * WheelWidth) - (28), this._density);
                // 33 dp is half a wheel height, so the line sits at the row's vertical centre; for
                // example, YAxis 2 gives 66 + 33 + 10 = 109 dp.
                axle.PositionY = DpToPx(((axleNumber - 1) * WheelHeight) + 33 + ((axleNumber - 1) * SpaceBetweenWheels), this._density);
                axles.Add(axle);
            }

            return axles;
        }

        private Axle CreateVerticalAxle(ICollection<VehicleLayoutWheelPosition> wheels)
        {
            var minXAxis = wheels.Min(w => w.XAxis);
            var maxXAxis = wheels.Max(w => w.XAxis);
            var maxYAxis = wheels.Max(w => w.YAxis);

            // Places the spine at half the widest column number; for example, maxXAxis 4 gives 2 *
            // 66 - 5 = 127 dp.
            var head = (float)maxXAxis / 2;
            maxYAxis = maxYAxis - 1;
            // The height is (rows - 1) full row steps and the top is at 33 dp (66 / 2 in integer
            // division). The line therefore runs from the first row's centre to the last row's
            // centre; 3 rows give 152 dp, ending at 185 dp.
            var aParams = new ViewGroup.LayoutParams(DpToPx(AxleWidth, this._density), DpToPx((maxYAxis * WheelHeight) + (maxYAxis * SpaceBetweenWheels), this._density));
            var axle = new Axle(this._context);
            axle.Id = View.GenerateViewId();
            axle.SetBackgroundColor(Graphics.Color.Black);
            axle.LayoutParameters = aParams;
            axle.PositionX = DpToPx((head * WheelHeight) - 5, this._density);
            axle.PositionY = DpToPx(WheelHeight / 2, this._density);

            return axle;
        }

        /// <summary>
        /// Builds one 20 x 20 dp label per axle number, showing that number; all labels share one
        /// LayoutParams instance.
        /// </summary>
        private List<AxleLabel> CreateAxleLabels(ICollection<VehicleLayoutWheelPosition> wheels)
        {
            var labels = new List<AxleLabel>();
            var axleLabelHeight = 20;
            var axleLabelWidth = 20;
            var aParams = new ViewGroup.LayoutParams(DpToPx(axleLabelWidth, this._density), DpToPx(axleLabelHeight, this._density));
            var grouped = wheels.GroupBy(w => w.AxleNumber);

            foreach (var g in grouped.OrderBy(g => g.Key))
            {
                var axleNumber = g.FirstOrDefault().YAxis;

                var label = new AxleLabel(this._context);
                label.Id = View.GenerateViewId();
                label.Text = g.Key.ToString();
                label.LayoutParameters = aParams;
                label.PositionX = DpToPx(AxleLabelLeftSideMargin, this._density);
                // Uses the same row centre as the horizontal axle, minus half the label height, so
                // the label is centred on that line.
                label.PositionY = DpToPx(((axleNumber - 1) * WheelHeight) + 33 + ((axleNumber - 1) * SpaceBetweenWheels) - (axleLabelHeight / 2), this._density);
                labels.Add(label);
            }

            return labels;
        }

        private void AddWheelsToLayout(List<Wheel> bWheels, ConstraintLayout vehicleLayout)
        {
            foreach (var bWheel in bWheels)
            {
                vehicleLayout.AddView(bWheel);
            }
        }

        private void AddAxlesToLayout(List<Axle> hAxles, Axle vAxle, ConstraintLayout vehicleLayout)
        {
            foreach (var hAxle in hAxles)
            {
                vehicleLayout.AddView(hAxle);
            }

            vehicleLayout.AddView(vAxle);
        }

        private void AddAxleLabelsToLayout(List<AxleLabel> tAxleLabels, ConstraintLayout vehicleLayout)
        {
            if (tAxleLabels != null)
            {
                foreach (var tAxleLabel in tAxleLabels)
                {
                    _vehicleLayout.AddView(tAxleLabel);
                }
            }
        }

        /// <summary>
        /// Rounds to the nearest pixel; for example, 56 dp at density 2.625 gives 147 px.
        /// Math.Round sends halves to the even neighbour, so 12.5 becomes 12.
        /// </summary>
        private static int DpToPx(double dp, float density)
        {
            return Convert.ToInt32(System.Math.Round(dp * density));
        }

        /// <summary>
        /// Starts from a clone of the layout's current constraints so the guidelines and the other
        /// XML constraints are kept. The side numbers are ConstraintSet's LEFT (1), RIGHT (2), TOP
        /// (3) and BOTTOM (4), and each view's stored pixel offsets become its margins from the
        /// left and top guidelines.
        /// </summary>
        private ConstraintSet CreateConstrantSet(ConstraintLayout vehicleLayout, List<Wheel> bWheels, List<AxleLabel> _tAxleLabels, List<Axle> hAxles, Axle vAxle)
        {
            ConstraintSet constraintSet = new ConstraintSet();
            constraintSet.Clone(vehicleLayout);

            foreach (var bWheel in bWheels)
            {
                constraintSet.Connect(bWheel.Id, 1, _vguidelineId, 1, bWheel.PositionX);
                constraintSet.Connect(bWheel.Id, 3, _hguidelineId, 3, bWheel.PositionY);

                if (bWheel.IsSteerWheel)
                {
                    // Steer wheels are tilted 10 degrees anticlockwise.
                    constraintSet.SetRotation(bWheel.Id, -WheelRotation);
                }
                // The last wheel of an axle with more than one wheel is also tied to the parent's
                // right edge with an 8 dp margin, and every wheel on the last axle is tied to the
                // parent's bottom edge.
                if (bWheel.IsLastWheelInAxle && !bWheel.IsSingleWheelInAxle)
                {
                    constraintSet.Connect(bWheel.Id, 2, ConstraintSet.ParentId, 2, DpToPx(LastWheelMarginInTheAxle, this._density));
                }

                if (bWheel.IsLastRowWheel)
                {
                    constraintSet.Connect(bWheel.Id, 4, ConstraintSet.ParentId, 4, DpToPx(LastWheelMarginInTheAxle, this._density));
                }
            }

            foreach (var tAxleLabel in _tAxleLabels)
            {
                // A label's right side is tied to the guideline's left side, and its left side is
                // tied to the parent's left with a 12 dp margin.
                constraintSet.Connect(tAxleLabel.Id, 2, _vguidelineId, 1);
                constraintSet.Connect(tAxleLabel.Id, 1, ConstraintSet.ParentId, 1, tAxleLabel.PositionX);
                constraintSet.Connect(tAxleLabel.Id, 3, _hguidelineId, 3, tAxleLabel.PositionY);
            }

            foreach (var hAxle in hAxles)
            {
                constraintSet.Connect(hAxle.Id, 1, _vguidelineId, 1, hAxle.PositionX);
                constraintSet.Connect(hAxle.Id, 3, _hguidelineId, 3, hAxle.PositionY);
            }

            constraintSet.Connect(vAxle.Id, 1, _vguidelineId, 1, vAxle.PositionX);
            constraintSet.Connect(vAxle.Id, 3, _hguidelineId, 3, vAxle.PositionY);
            return constraintSet;
        }


        /// <summary>
        /// A Button that carries the values from CreateVehicleWheels: pixel offsets from the
        /// guidelines, the flags CreateConstrantSet reads, and the mounting code used to find it
        /// when recolouring.
        /// </summary>
        private class Wheel : Button
        {
            public Wheel(Context context) : base(context)
            {
            }

            public int PositionX { get; set; }

            public int PositionY { get; set; }

            public bool IsSteerWheel { get; set; }

            public bool IsLastWheelInAxle { get; set; }

            public bool IsSingleWheelInAxle { get; set; }

            public bool IsLastRowWheel { get; set; }

            public string Code { get; set; }
        }

        /// <summary>
        /// A plain view drawn as a solid line; PositionX and PositionY are its pixel offsets from
        /// the guidelines.
        /// </summary>
        private class Axle : View
        {
            public Axle(Context context) : base(context)
            {
            }

            public int PositionX { get; set; }

            public int PositionY { get; set; }

            public int AxleNumber { get; set; }
        }

        /// <summary>
        /// A text view that shows an axle number, placed by pixel offsets the same way as an Axle.
        /// </summary>
        private class AxleLabel : TextView
        {
            public AxleLabel(Context context) : base(context)
            {
            }

            public int PositionX { get; set; }

            public int PositionY { get; set; }

            public int AxleNumber { get; set; }
        }
    }
}
