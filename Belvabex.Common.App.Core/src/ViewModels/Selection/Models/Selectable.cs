/*
 * Basic list entry for the selection screens: IsSelected raises a change notification when
 * UpdateSelectedStatus flips it, and a null Id makes matching fall back to DisplayText.
 */
using Belvabex.ToolboxTouch.Domain.Model.Interfaces;
using MvvmCross.ViewModels;

namespace Belvabex.Common.App.Core.ViewModels.Selection.Models
{
    public class Selectable : MvxNotifyPropertyChanged, ISelectable, IHasDisplayText
    {
        private bool isSelected;

        public Selectable()
        {
        }

        public virtual string ImagePlaceholder { get; set; }
        public virtual string DisplayText { get; set; }
        public virtual string AdditionalText { get; }
        public virtual int? Id { get; set; }

        public virtual bool IsSelected
        {
            get => isSelected;
            set => SetProperty(ref isSelected, value);
        }
    }
}
