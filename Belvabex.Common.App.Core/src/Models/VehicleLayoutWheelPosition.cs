using MvvmCross.Commands;
using MvvmCross.ViewModels;

namespace Belvabex.Common.App.Core.Models
{
    /// <summary>
    /// One wheel button of a vehicle layout control: where it sits in the grid (axle, X and Y),
    /// what it shows and its colours. The views redraw on PropertyChanged, so every setter
    /// notifies.
    /// </summary>
    public class VehicleLayoutWheelPosition : MvxNotifyPropertyChanged
    {
        private string text;
        private string mountingCode;
        private string backgroundColor;
        private string textColor;
        private string borderColor;
        private bool isVisible;
        private bool isDisplayTextVisible;
        private bool isFront;
        private bool isSteer;
        private bool isOuter;
        private int axleNumber;
        private byte xAxis;
        private int yAxis;
        private int order;

        public string Text
        {
            get => text;
            set
            {
                if (SetProperty(ref text, value))
                {
                    RaisePropertyChanged(nameof(DisplayText));
                }
            }
        }

        /// <summary>
        /// The label the views draw on the wheel.
        /// </summary>
        public string DisplayText => Text;

        public string MountingCode
        {
            get => mountingCode;
            set
            {
                if (SetProperty(ref mountingCode, value))
                {
                    RaisePropertyChanged(nameof(IsSpare));
                }
            }
        }

        /// <summary>
        /// Same rule as VehicleLayoutMountingPosition.IsSpareTire: only the exact code "SP".
        /// </summary>
        public bool IsSpare => MountingCode == "SP";

        public string BackgroundColor
        {
            get => backgroundColor;
            set => SetProperty(ref backgroundColor, value);
        }

        public string TextColor
        {
            get => textColor;
            set => SetProperty(ref textColor, value);
        }

        public string BorderColor
        {
            get => borderColor;
            set => SetProperty(ref borderColor, value);
        }

        public bool IsVisible
        {
            get => isVisible;
            set => SetProperty(ref isVisible, value);
        }

        public bool IsDisplayTextVisible
        {
            get => isDisplayTextVisible;
            set => SetProperty(ref isDisplayTextVisible, value);
        }

        public bool IsFront
        {
            get => isFront;
            set => SetProperty(ref isFront, value);
        }

        public bool IsSteer
        {
            get => isSteer;
            set => SetProperty(ref isSteer, value);
        }

        public bool IsOuter
        {
            get => isOuter;
            set => SetProperty(ref isOuter, value);
        }

        public int AxleNumber
        {
            get => axleNumber;
            set => SetProperty(ref axleNumber, value);
        }

        public byte XAxis
        {
            get => xAxis;
            set => SetProperty(ref xAxis, value);
        }

        public int YAxis
        {
            get => yAxis;
            set => SetProperty(ref yAxis, value);
        }

        public int Order
        {
            get => order;
            set => SetProperty(ref order, value);
        }

        /// <summary>
        /// Run when the wheel is tapped; the views pass the mounting code as the parameter.
        /// </summary>
        public IMvxCommand OnTapCommand { get; set; }
    }
}
