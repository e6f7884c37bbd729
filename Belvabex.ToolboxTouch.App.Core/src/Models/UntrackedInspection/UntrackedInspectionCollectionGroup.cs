/*
 * Holds a list of items together with the display values for the group header that sits above
 * them, so one object serves as both the list data and a bindable header. The text, colour and
 * selection setters raise PropertyChanged, so bound views refresh when these values change. Items
 * are supplied through the constructor.
 */
using Belvabex.Common.App.Core.ViewModels.Interfaces;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Belvabex.ToolboxTouch.App.Core.Models.UntrackedInspection
{
    /// <summary>
    /// Because the class inherits List, adding or removing items raises no change notification of
    /// any kind.
    /// </summary>
    public class UntrackedInspectionCollectionGroup : List<IListItem>, INotifyPropertyChanged
    {
        private bool isSelected;
        private string statusColor;
        private string mountingPositionCodeDescription;
        private string casingProductName;
        private string lowestDepth;
        private string pressureValue;
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Copies the given sequence into the list; a null sequence makes the List constructor
        /// throw ArgumentNullException.
        /// </summary>
        public UntrackedInspectionCollectionGroup(IEnumerable<IListItem> inspections) : base(inspections) { }
               

        public string StatusColor
        {
            get { return statusColor; }
            set
            {
                statusColor = value;
                NotifyPropertyChanged();
            }
        }
        /// <summary>
        /// These two labels and MountingPositionCode raise no notification, so they should be set
        /// before a view binds to them.
        /// </summary>
        public string LowestDepthLabel { get; set; }
        public string PressureLabel { get; set; }

        public string MountingPositionCode { get; set; }

        public string MountingPositionCodeDescription 
        {
            get { return mountingPositionCodeDescription; }
            set
            {
                mountingPositionCodeDescription = value;
                NotifyPropertyChanged();
            }
        }

        public string CasingProductName 
        {
            get { return casingProductName; }
            set
            {
                casingProductName = value;
                NotifyPropertyChanged();
            }
        }

        public string LowestDepth
        {
            get { return lowestDepth; }
            set
            {
                lowestDepth = value;
                NotifyPropertyChanged();
            }
        }


        public string PressureValue
        {
            get { return pressureValue; }
            set
            {
                pressureValue = value;
                NotifyPropertyChanged();
            }
        }

        public virtual bool IsSelected
        {
            get { return isSelected; }
            set
            {
                isSelected = value;

                NotifyPropertyChanged();
                // IsDividerHidden is derived from IsSelected, so it is announced here too; without
                // this, views keep the old divider state.
                NotifyPropertyChanged(nameof(IsDividerHidden));

            }
        }


        /// <summary>
        /// Selected with three items gives true; selected but empty gives false; not selected
        /// always gives false.
        /// </summary>
        public virtual bool IsDividerHidden => IsSelected && this.Any();



        /// <summary>
        /// Raises the property changed event.
        /// </summary>
        /// <param name="propertyName">The name of the updated property.</param>
        private void NotifyPropertyChanged([CallerMemberName]string propertyName = "")
        {
            // No equality check is made, so assigning the same value still raises the event.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
