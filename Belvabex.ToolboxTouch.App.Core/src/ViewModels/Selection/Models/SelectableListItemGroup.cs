/*
 * A list of items that can itself be selected and shown in a bound view. Its heading doubles as
 * its display text, and setting the heading or the selection flag raises PropertyChanged.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Belvabex.Common.App.Core.ViewModels.Interfaces;
using Belvabex.Common.App.Core.ViewModels.Selection.Models;
using Belvabex.ToolboxTouch.Domain.Model.Interfaces;
using System.Runtime.CompilerServices;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels.Selection.Models
{
    public class SelectableListItemGroup : List<IListItem>, ISelectable, IHasDisplayText, INotifyPropertyChanged
    {
        private bool isSelected;

        private string mainHeading;

        /// <summary>
        /// The base constructor fills the list from the collection. The heading is then set through
        /// its property, but no handler can be subscribed yet, so that notification reaches no one.
        /// </summary>
        public SelectableListItemGroup(IEnumerable<IListItem> collection, string mainHeading) : base(collection)
        {
            this.MainHeading = mainHeading;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string DisplayText => this.MainHeading;

        /// <summary>
        /// Groups have no secondary text or id, so both always return null.
        /// </summary>
        public string AdditionalText => null;

        public int? Id => null;
       
        public string MainHeading
        {
            get
            {
                return this.mainHeading;
            }

            set
            {
                // Notifies on every assignment, even when the value is unchanged.
                this.mainHeading = value;
                this.NotifyPropertyChanged();
            }
        }
        
        public virtual bool IsSelected 
        { 
            get
            {
                return this.isSelected;
            } 

            set
            {
                this.isSelected = value;
                this.NotifyPropertyChanged();
            }
        }

        public string ImagePlaceholder { get; set; }

        /// <summary>
        /// CallerMemberName fills in the caller's name, for example "IsSelected" when called from
        /// that setter.
        /// </summary>
        public void NotifyPropertyChanged([CallerMemberName]string propertyName = "")
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
