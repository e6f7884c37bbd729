/*
 * Wraps one ScrappedInspection for a list row and exposes two commands that pass the inspection to
 * callbacks supplied by the creator. Each command reads the ScrappedInspection property when it
 * runs, not when it is built, so the inspection can be assigned or replaced after construction.
 */
using System;
using Belvabex.ToolboxTouch.Domain.Model;
using MvvmCross.Commands;
using MvvmCross.ViewModels;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels.ScrappedInspections
{
    public class ScrappedInspectionViewModel : MvxNotifyPropertyChanged
    {
        public ScrappedInspectionViewModel(
            Action<ScrappedInspection> OnEditScrappedInspection,
            Action<ScrappedInspection> OnShowInspectionPhoto)
        {
            EditScrappedInspectionCommand = new MvxCommand(() =>
            {
                OnEditScrappedInspection(ScrappedInspection);
            });
            ShowInspectionPhotoCommand = new MvxCommand(() =>
            {
                OnShowInspectionPhoto(ScrappedInspection);
            });
        }

        public ScrappedInspection ScrappedInspection { get; set; }

        public IMvxCommand ShowInspectionPhotoCommand { get; private set; }


        public IMvxCommand EditScrappedInspectionCommand { get; private set; }



        public string ImagesIcon
        {
            get
            {
                // Fixed glyph string, the same for every inspection.
                return "\uF302";
            }
        }
    }
}
