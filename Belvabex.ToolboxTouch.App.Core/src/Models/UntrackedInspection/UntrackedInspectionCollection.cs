/*
 * Bindable list entry holding groups of untracked inspections, whether any inspection exists and
 * an edit label. The group collection is created once and never replaced, so views bind to it and
 * see adds and removes through ObservableCollection notifications. Reading MainText throws
 * NotSupportedException, so bindings must not use it.
 */
using System;
using System.Collections.ObjectModel;
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using Belvabex.Common.App.Core.ViewModels.Interfaces;
using Belvabex.ToolboxTouch.Domain.Model.Interfaces;

namespace Belvabex.ToolboxTouch.App.Core.Models.UntrackedInspection
{
    public class UntrackedInspectionCollection : MvxNotifyPropertyChanged, IListItem
    {
        private string editInspectionText;
        private bool hasInspection;

        public UntrackedInspectionCollection()
        {
            InspectionCollectionGoup = new ObservableCollection<UntrackedInspectionCollectionGroup>();
            HasInspection = false;
            EditInspectionText = string.Empty;
        }

        public string MainText => throw new NotSupportedException();

        public MvxAsyncCommand EditInspectionCommand { get; set; }
        public ObservableCollection<UntrackedInspectionCollectionGroup> InspectionCollectionGoup { get; }
        public bool HasInspection { get => hasInspection; set => SetProperty(ref hasInspection, value); }
        public string EditInspectionText { get => editInspectionText; set => SetProperty(ref editInspectionText, value); }
    }
}
